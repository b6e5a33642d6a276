using Xunit;

namespace TorleLix.Tests;

/// <summary>
/// The city guard shift's length, worked out from the account's settings without a game server.
/// </summary>
public class CityguardTests
{
    private static TimeSpan TimeOfDay(TimeSpan time) => TimeSpan.FromTicks((time.Ticks + TimeSpan.TicksPerDay) % TimeSpan.TicksPerDay);

    [Fact]
    public void ShiftShortlyBeforeTheWatchWindowEndsDoesNotRunPastIt()
    {
        var acc = AccountTests.NewAccount(Processes.FreePort());
        var now = DateTime.Now.TimeOfDay;
        acc.Settings.TownWatchFrom = TimeOfDay(now - TimeSpan.FromHours(2));
        acc.Settings.TownWatchUntil = TimeOfDay(now + TimeSpan.FromMinutes(20));
        acc.Settings.TownWatchHours = 8;
        acc.Settings.TavernQuestStart = TimeSpan.Zero;

        Assert.Equal(0, acc.Taskers.Cityguard.calculateTime());
        acc.Settings.delete();
    }
}
