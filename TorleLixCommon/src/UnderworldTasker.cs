/*
 * Underworld side of an account. It answers whether underworld work is forbidden right now: during
 * the global sleep-night time, or inside the account's underworld gather-stop window, which may
 * wrap past midnight. It also restarts the underworld gathering timer in each pass.
 */
namespace TorleLix.Common;

public class UnderworldTasker(Account a) : Tasker(a)
{
    protected override LogSource LogSource => LogSource.Core;

    public bool isNowNoUnderworldTime()
    {
        if (GlobalSettings.Settings.IsCurrentlySleepNightTime)
        {
            return true;
        }

        var startTime = Settings.UnderworldGatherStopFrom;
        var endTime = Settings.UnderworldGatherStopUntil;
        // Equal bounds mean no stop window at all.
        if (startTime == endTime)
        {
            return false;
        }

        var now = DateTime.Now.TimeOfDay;
        if (startTime < endTime)
        {
            return now >= startTime && now <= endTime;
        }

        // The window wraps past midnight, e.g. 22:00 to 06:00.
        return now >= startTime || now <= endTime;
    }

    /// <summary>
    /// Starts the gathering timer, gathering at once, while gathering is on and allowed in an open
    /// underworld; the timer's own tick stops it otherwise, and a running timer is left alone.
    /// </summary>
    public void CheckTimerStatusForResourceGathering()
    {
        var timers = RefAccount.AccountTimers;
        if (!timers.UnderworldTimer.Enabled && Settings.GatherUnderworldItems != UnderworldItemType.None
            && RefAccount.Underworld.IsEnabled && !isNowNoUnderworldTime())
        {
            timers.StartTimer(timers.UnderworldTimer, triggerImmediately: true, Settings.GatherUnderworldTime.TotalMilliseconds);
        }
    }
}
