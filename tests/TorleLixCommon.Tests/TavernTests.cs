using TorleLix.Common;
using Xunit;

namespace TorleLix.Tests;

/// <summary>
/// Beer in the tavern: the sample character has drunk 3 of the server's 11 beers today.
/// </summary>
public class TavernTests
{
    [Fact]
    public void TavernBuysBeerUpToTheBeerSetting()
    {
        using var processes = new Processes();
        var port = Processes.FreePort();
        var data = AccountTests.SampleData();
        var character = Path.Combine(data, "hero.txt");
        // No expedition runs, and 10 minutes of adventure time are left: too few for one.
        File.WriteAllText(character, File.ReadAllText(character)
            .Replace("/320/45/4800/", "/320/45/600/").Replace("\nexpedition:11/1/4/2/1/0/31,41/31,100,41,120,51,90/", "\nexpedition:"));
        processes.StandIn("GameServer", port, data);
        var acc = AccountTests.NewAccount(port);
        acc.Settings.Tavern = true;
        // With 3 of the 6 allowed beers already drunk, the tavern buys 3 more and stops, so
        // exactly three PlayerBeerBuy commands reach the server.
        acc.Settings.Beer = 6;

        acc.start(CancellationToken.None);
        Processes.WaitFor(() => AccountTests.Logged(acc, "Bought beer 3 of 3."));
        acc.stop();
        Assert.Equal(3, AccountTests.Commands(data).Split('\n').Count(l => l.Contains(" PlayerBeerBuy:")));
        acc.Settings.delete();
    }

    [Fact]
    public void MaxBeerIsTheSettingOrTheEventAmountWithinTheServersAllowance()
    {
        using var processes = new Processes();
        var port = Processes.FreePort();
        var data = AccountTests.SampleData();
        var character = Path.Combine(data, "hero.txt");
        // The server allows 8 beers, and the Beerfest (event flags, save list 316) runs.
        File.WriteAllText(character, File.ReadAllText(character)
            .Replace("\ntavern:11/", "\ntavern:8/").Replace("/1767261540/0/0/1767258000/", "/1767261540/16/0/1767258000/"));
        processes.StandIn("GameServer", port, data);
        var acc = AccountTests.NewAccount(port);
        // Logging in loads the edited tavern and event data that MaxBeer reads.
        Assert.True(acc.login().Item1);
        var settings = acc.Settings;
        settings.BuyBeerEventAmount = 9;

        // With the setting at 0 and the chosen event, the gold event, not running, the maximum is
        // 0. At 6 it is 6.
        settings.Beer = 0;
        settings.BuyBeerOnEventEvents = Event.GoldEvent;
        Assert.Equal(0, acc.Tavern.MaxBeer);
        settings.Beer = 6;
        Assert.Equal(6, acc.Tavern.MaxBeer);
        // Once the running Beerfest is the chosen event, the event amount of 9 applies, capped by
        // the server's allowance of 8.
        settings.BuyBeerOnEventEvents = Event.Beerfest;
        Assert.Equal(8, acc.Tavern.MaxBeer);
        acc.logout();
        settings.delete();
    }

    [Fact]
    public void FirstQuestPreferenceThatFindsAQuestWins()
    {
        using var processes = new Processes();
        var port = Processes.FreePort();
        var data = AccountTests.SampleData();
        processes.StandIn("GameServer", port, data);
        var acc = AccountTests.NewAccount(port);
        Assert.True(acc.login().Item1);
        // Quest 1 pays the most gold per minute; quest 3 is the red one.
        acc.Settings.TavernMode = TavernMode.Gold;
        // Red quests come first in the priority, so the red quest 3 is started even though gold
        // mode alone would pick quest 1.
        acc.Settings.PreferPriority = [new QuestPreferMode(PreferMode.RedQuests), new QuestPreferMode(PreferMode.Normal)];

        // Called directly on the logged-in account, with no running pass.
        acc.Taskers.Tavern.startQuest();

        Assert.Contains(" PlayerAdventureStart:3", AccountTests.Commands(data));
        acc.logout();
        acc.Settings.delete();
    }
}
