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
        // The edited underworld record makes the first pass send UnderworldBuildFinish as well as
        // the gathering commands.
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

    [Fact]
    public void RecurringRaidIsPlannedAgainAfterItRanAndAPastOneLeavesItsTimerStopped()
    {
        using var processes = new Processes();
        var port = Processes.FreePort();
        var data = AccountTests.SampleData();
        processes.StandIn("GameServer", port, data);
        var acc = AccountTests.NewAccount(port);
        // The recurring raid lies two days ahead at 20:00, and a one-off raid falls due 3 seconds
        // after the start.
        var next = DateTime.Today.AddDays(2).AddHours(20);
        acc.Settings.StartReoccuringGuildRaid = true;
        acc.Settings.StartReoccuringGuildRaidDay = next.DayOfWeek;
        acc.Settings.StartReoccuringGuildRaidTime = next.TimeOfDay;
        acc.Settings.StartGuildRaid = true;
        acc.Settings.StartGuildRaidDateTime = DateTime.Now.AddSeconds(3);

        acc.start(CancellationToken.None);
        // After the one-off raid is declared, the planned date moves to the next recurring raid
        // and StartGuildRaid stays set.
        Processes.WaitFor(() => acc.Settings.StartGuildRaidDateTime == next);
        acc.stop();
        Assert.Contains("GroupRaidDeclare:", AccountTests.Commands(data));
        Assert.True(acc.Settings.StartGuildRaid);

        acc.Settings.StartReoccuringGuildRaid = false;
        // With no recurrence and a date an hour in the past, the start leaves the raid timer off.
        acc.Settings.StartGuildRaidDateTime = DateTime.Now.AddHours(-1);
        acc.start(CancellationToken.None);
        Assert.False(acc.AccountTimers!.GuildRaidTimer.Enabled);
        acc.stop();
        acc.Settings.delete();
    }

    [Fact]
    public void RecurringRaidLaterTodayIsPlannedForToday()
    {
        var acc = AccountTests.NewAccount(Processes.FreePort());
        var next = DateTime.Now.AddHours(1);
        // Cuts the time to the full hour: at 14:25, next is 15:25 and becomes 15:00. The day and
        // time are both taken from next, so they still match when it falls after midnight.
        next = next.Date.AddHours(next.Hour);
        acc.Settings.StartReoccuringGuildRaid = true;
        acc.Settings.StartReoccuringGuildRaidDay = next.DayOfWeek;
        acc.Settings.StartReoccuringGuildRaidTime = next.TimeOfDay;
        acc.Settings.StartGuildRaidDateTime = DateTime.Now.AddDays(-1);

        // UpdateReoccuringRaid must replace yesterday's date with that coming hour.
        new AccountTimers(acc).UpdateReoccuringRaid();
        Assert.Equal(next, acc.Settings.StartGuildRaidDateTime);
        acc.Settings.delete();
    }

    // The pause cases start an account with no game server behind it: it can't log in, so no pass
    // touches the timers.

    [Fact]
    public void PauseRestartsTheTimersOnlyOnce()
    {
        var acc = AccountTests.NewAccount(Processes.FreePort());
        acc.start(CancellationToken.None);
        var timers = acc.AccountTimers!;
        // The fortress timer runs with a 60000 ms interval before the pause.
        timers.StartTimer(timers.FortressTimer, false, 60000);

        // The pause ends 300 ms from now, and the timer is expected to be enabled again at that
        // point.
        timers.PauseTimers(DateTime.Now.AddMilliseconds(300));
        Processes.WaitFor(() => timers.FortressTimer.Enabled);
        AccountTimers.StopTimer(timers.FortressTimer);
        // Waiting a second after stopping shows that the end of the pause does not enable the
        // timer a second time.
        Thread.Sleep(1000);
        Assert.False(timers.FortressTimer.Enabled);
        acc.stop();
        acc.Settings.delete();
    }

    [Fact]
    public void TimersOfAnAccountStoppedDuringAPauseStayStopped()
    {
        var acc = AccountTests.NewAccount(Processes.FreePort());
        acc.start(CancellationToken.None);
        var timers = acc.AccountTimers!;
        timers.StartTimer(timers.FortressTimer, false, 60000);

        timers.PauseTimers(DateTime.Now.AddMilliseconds(300));
        // Stopping the account before the 300 ms pause ends must keep the pause's end from
        // enabling the timer again.
        acc.stop();
        Thread.Sleep(1000);
        Assert.False(timers.FortressTimer.Enabled);
        acc.Settings.delete();
    }

    [Fact]
    public void RaidTimerIsDueAtThePlannedRaidAfterAPause()
    {
        var acc = AccountTests.NewAccount(Processes.FreePort());
        acc.Settings.StartGuildRaid = true;
        acc.Settings.StartGuildRaidDateTime = DateTime.Now.AddHours(1);
        acc.start(CancellationToken.None);
        var timers = acc.AccountTimers!;

        timers.PauseTimers(DateTime.Now.AddMilliseconds(300));
        Processes.WaitFor(() => timers.GuildRaidTimer.Enabled);
        // One hour is 3,600,000 ms. The lower bound of 3,590,000 leaves 10 seconds for the time
        // between setting the raid and the end of the pause.
        Assert.InRange(timers.GuildRaidTimer.Interval, 3_590_000, 3_600_000);
        acc.stop();
        acc.Settings.delete();
    }
}
