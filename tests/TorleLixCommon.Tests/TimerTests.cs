using TorleLix.Common;
using Xunit;

namespace TorleLix.Tests;

/// <summary>
/// The account timers (fortress and underworld gathering, guild raid) of an account started against
/// the game-server stand-in.
/// </summary>
public class TimerTests
{
    [Fact]
    public void GatheringStartsInTheFirstPassAndFinishesAFinishedUnderworldExpansion()
    {
        using var processes = new Processes();
        var port = Processes.FreePort();
        var data = AccountTests.SampleData();
        var hero = Path.Combine(data, "hero.txt");
        File.WriteAllText(hero, File.ReadAllText(hero).Replace("\nunderworld:1/0/0/", "\nunderworld:1/1/1767258000/"));
        processes.StandIn("GameServer", port, data);
        var acc = AccountTests.NewAccount(port);
        acc.Settings.GatherFortressItems = FortressItemType.Wood;
        acc.Settings.GatherUnderworldItems = UnderworldItemType.Gold;

        acc.start(CancellationToken.None);
        Processes.WaitFor(() => AccountTests.Commands(data).Contains("UnderworldGather:1"));
        acc.stop();
        Assert.Contains("FortressGather:1", AccountTests.Commands(data));
        Assert.Contains("UnderworldBuildFinish:1", AccountTests.Commands(data));
        Assert.True(AccountTests.Logged(acc, "Gold in the underworld"));
        acc.Settings.delete();
    }
}
