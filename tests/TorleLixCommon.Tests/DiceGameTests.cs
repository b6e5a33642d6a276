using Xunit;

namespace TorleLix.Tests;

/// <summary>
/// The dice game of an account started against the game-server stand-in, with the default
/// priority list; the stand-in answers every roll with the same dice.
/// </summary>
public class DiceGameTests
{
    /// <summary>
    /// The commands of the first game on these dice, and whether the account logged its prize.
    /// </summary>
    private static (string Commands, bool Won) FirstGame(string dice)
    {
        using var processes = new Processes();
        var port = Processes.FreePort();
        var data = AccountTests.SampleData();
        var character = Path.Combine(data, "hero.txt");
        File.WriteAllText(character, File.ReadAllText(character).Replace("\ndicestatus:2/3/4/2/7", "\ndicestatus:" + dice));
        processes.StandIn("GameServer", port, data);
        var acc = AccountTests.NewAccount(port);
        acc.Settings.DiceGameActive = true;

        acc.start(CancellationToken.None);
        Processes.WaitFor(() => AccountTests.Logged(acc, "Dice game won"));
        acc.stop();
        acc.Settings.delete();
        return (AccountTests.Commands(data), AccountTests.Logged(acc, "Dice game won: 150,000 Gold (2 matching dice)"));
    }

    [Fact]
    public void DiceGameKeepsTheMostFrequentDie()
    {
        var (commands, won) = FirstGame("2/3/4/2/7");

        Assert.Contains(" RollDice:1\n", commands.Replace("\r", ""));
        Assert.Contains(" RollDice:1/2/1/1/2/1\n", commands.Replace("\r", ""));
        Assert.True(won);
    }

    [Fact]
    public void TiedDiceGoToTheEarlierEntryOfTheDefaultList()
    {
        // The default list names the hourglass (HourGlass) before the gold (GoldPayout).
        Assert.Contains(" RollDice:1/1/7/1/7/1\n", FirstGame("2/7/2/7/3").Commands.Replace("\r", ""));
    }
}
