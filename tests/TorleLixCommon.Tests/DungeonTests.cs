using TorleLix.Common;
using Xunit;

namespace TorleLix.Tests;

/// <summary>
/// The dungeon tasker against the game-server stand-in on a copy of the sample character, whose
/// open dungeons are (weakest monster first) Pyramids of Madness (light id 9), Osteros (14), the
/// tower, the Tavern of the Dark Doppelgangers (20), the demon portal and the Twister, and whose
/// shadow habitat has its third opponent next.
/// </summary>
public class DungeonTests
{
    /// <summary>
    /// An account on a stand-in with the settings, given as "KEY=value;KEY=value".
    /// </summary>
    private static Account NewAccount(Processes processes, string data, string settings)
    {
        var port = Processes.FreePort();
        processes.StandIn("GameServer", port, data);
        var acc = AccountTests.NewAccount(port);
        foreach (var setting in settings.Split(';'))
            acc.Settings[setting.Split('=')[0]] = setting.Split('=')[1];
        return acc;
    }

    [Fact]
    public void StartedAccountFightsTheWeakestDungeonNotIgnored()
    {
        using var processes = new Processes();
        var data = AccountTests.SampleData();
        var acc = NewAccount(processes, data, "DUNGEON=1;DUNGEON.IGNORELIST=Pyramids_of_Madness");
        acc.start(CancellationToken.None);

        Processes.WaitFor(() => AccountTests.Logged(acc, "Dungeon Osteros won"), 60);
        acc.stop();

        var commands = AccountTests.Commands(data);
        Assert.Contains("PlayerDungeonOpen:", commands);
        Assert.Contains("PlayerDungeonBattle:14/0", commands);
        Assert.DoesNotContain("PlayerDungeonBattle:9/", commands);
        acc.Settings.delete();
    }

    [Fact]
    public void StartedAccountSendsTheBestPetIntoTheHabitatOncePerHour()
    {
        using var processes = new Processes();
        var data = AccountTests.SampleData();
        var acc = NewAccount(processes, data, "PETS.DUNGEONS.ENABLE=1");
        acc.start(CancellationToken.None);

        Processes.WaitFor(() => AccountTests.Logged(acc, "Pet dungeon Shadow won: level 2 -> 3"), 60);
        acc.stop();
        acc.Taskers.Dungeon.DoDungeons();

        // Shadow habitat, level 3 sent 0-based, the level 30 pet 1 rather than the level 12 pet 2.
        Assert.Single(AccountTests.Commands(data).Split('\n'), l => l.Contains("PetsDungeonFight:1/2/1"));
        acc.Settings.delete();
    }

    [Fact]
    public void PetDungeonFightOfAHabitatNotYetRecordedIsLogged()
    {
        var acc = AccountTests.NewAccount(Processes.FreePort());
        var pet = new Pet(acc, 1, 30, 0, false);

        var response = new PetDungeonFightResponse(new BattleReward("0/0/0"), [new FightRound()], acc, new PetDungeonFightCommand(PetClass.Shadow, 0, pet));

        Assert.Equal(0, response.NewLevel);
        Assert.True(AccountTests.Logged(acc, $"{pet.Name} ({pet.getLife()}) <=>"));
        acc.Settings.delete();
    }

    [Theory]
    [InlineData("DUNGEON.LEVEL.MIN.ENABLED=1;DUNGEON.LEVEL.MIN=0", "PlayerDungeonBattle:14/0")]
    [InlineData("DUNGEON.LEVEL.MAX.ENABLED=1;DUNGEON.LEVEL.MAX=-40", null)]
    [InlineData("DUNGEON=0;dungeon.PORTAL=1", "PlayerPortalBattle:")]
    [InlineData("DUNGEON=0;dungeon.PORTAL=1;dungeon.PORTAL.AFTER_QUESTS=1", null)]
    [InlineData("DUNGEON.IGNORELIST=Pyramids_of_Madness,Osteros,Tower,Tavern_of_the_Dark_Doppelgangers", "PlayerDungeonBattle:21/0")]
    public void SettingsChooseTheDungeon(string settings, string? fight)
    {
        using var processes = new Processes();
        var data = AccountTests.SampleData();
        var acc = NewAccount(processes, data, "DUNGEON=1;" + settings);
        Assert.True(acc.login().Item1);

        acc.Taskers.Dungeon.DoDungeons();

        var fights = AccountTests.Commands(data).Split('\n').Where(l => l.Contains("Battle:")).ToList();
        if (fight == null)
            Assert.Empty(fights);
        else
            Assert.Contains(fight, Assert.Single(fights));
        acc.logout();
        acc.Settings.delete();
    }
}
