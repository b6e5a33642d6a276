using TorleLix.Common;
using TorleLix.Utilities;
using Xunit;

namespace TorleLix.Tests;

public class GuildTests
{
    [Fact]
    public void ChatLinesAreStoredOnce()
    {
        using var processes = new Processes();
        var port = Processes.FreePort();
        processes.StandIn("GameServer", port, AccountTests.SampleData());
        var acc = AccountTests.NewAccount(port);

        // The login and the update answer with the same two chat lines, each setting the server time anew.
        Assert.True(acc.login().Item1);
        acc.update();
        // The check below reads the SQLite store, so the guild's messages are written to it first.
        Guild.save();

        // Two rows, not four: the repeated lines from login and update were stored once.
        Assert.Equal(2, ISqliteDao.Instance.LoadGuildMessages(acc.Server!.Url, "Iron Wolves").Count);
        acc.logout();
        acc.Settings.delete();
    }

    [Fact]
    public void GuildFightMoreThanAnHourAheadIsJoinedAfterTheConfiguredWait()
    {
        using var processes = new Processes();
        var port = Processes.FreePort();
        var data = AccountTests.SampleData();
        var hero = Path.Combine(data, "hero.txt");
        // hero has signed up for neither the attack nor the defense (save list 308).
        File.WriteAllText(hero, File.ReadAllText(hero).Replace("/0/3/1749981600/", "/0/0/1749981600/"));
        processes.StandIn("GameServer", port, data);
        var acc = AccountTests.NewAccount(port);
        acc.Settings.GuildFights = true;
        // With a minimum of 30 and a maximum of 31 minutes, the chosen wait falls within 30 to 31
        // minutes, which the "00:30:" check below pins down.
        acc.Settings.GuildMinWaitTime = 30;
        acc.Settings.GuildMaxWaitTime = 31;
        Assert.True(acc.login().Item1);

        // The sample guild's next attack is 90 minutes ahead; the run goes on waiting after the test.
        _ = acc.Taskers.Guild.DoGuildFights();
        // WaitFor polls every 100 ms and throws a TimeoutException after its default 30 seconds.
        Processes.WaitFor(() => AccountTests.Logged(acc, "Next guild fight check in"));
        Assert.True(AccountTests.Logged(acc, "Next guild fight check in 00:30:"));
        acc.logout();
        acc.Settings.delete();
    }

    [Fact]
    public void GuildAttackStopsAfterTheFirstFavouriteStarted()
    {
        using var processes = new Processes();
        var port = Processes.FreePort();
        var data = AccountTests.SampleData();
        var hero = Path.Combine(data, "hero.txt");
        // The guild's last attack lies behind it.
        File.WriteAllText(hero, File.ReadAllText(hero).Replace("owngroupsave:301/Iron Wolves/1767267000/", "owngroupsave:301/Iron Wolves/1767250000/"));
        processes.StandIn("GameServer", port, data);
        var acc = AccountTests.NewAccount(port);
        var now = DateTime.Now.TimeOfDay;
        acc.Settings.StartGuildFight1 = true;
        // The start time is set 10 minutes back so that it has already passed. Before 00:10 it is
        // clamped to zero: at 00:05 it becomes 00:00 instead of going negative.
        acc.Settings.StartGuildFightsTime1 = now > TimeSpan.FromMinutes(10) ? now - TimeSpan.FromMinutes(10) : TimeSpan.Zero;
        acc.Settings.StartGuildFight2 = false;
        acc.Settings.GuildFightsFavoriteGuilds = ["Red Dragons", "Black Lotus"];
        Assert.True(acc.login().Item1);

        acc.Taskers.Guild.DoGuildAttack();
        Assert.Single(AccountTests.Commands(data).Split('\n'), l => l.Contains("GroupAttackDeclare:"));
        acc.logout();
        acc.Settings.delete();
    }
}
