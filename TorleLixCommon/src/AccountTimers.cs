/*
 * Drives three timed jobs for one account: fortress gathering, underworld gathering and the start
 * of a guild raid at a planned time. The constructor wires each timer's Elapsed handler. It then
 * rolls a recurring raid date forward and sets the raid timer to the time left until the planned
 * start. StartAll, StopAll, PauseTimers and StartTimer control the timers from outside, and
 * CallElapsed runs a handler at once without waiting for a tick. The gathering handlers reschedule
 * their own timer to the configured gather time plus a small extra delay. All handlers read the
 * shared account settings and swallow NotLoggedInException, so a tick during a logout ends
 * quietly.
 */
using TorleLix.Exceptions;
using TorleLix.Properties;

namespace TorleLix.Common;

public class AccountTimers : GameElement
{
    public System.Timers.Timer UnderworldTimer { get; private set; }
    public System.Timers.Timer FortressTimer   { get; private set; }
    public System.Timers.Timer GuildRaidTimer  { get; private set; }

    /// <summary>
    /// Fixed set of the three timers, used by StartAll, StopAll and PauseTimers; it is filled only
    /// at the end of the constructor, after every timer exists.
    /// </summary>
    private readonly System.Timers.Timer[] AllTimers;

    /// <summary>
    /// Acts only when the stored raid time is already past or more than 12 hours away, and only if
    /// recurrence is on; a raid planned within the next 12 hours is left untouched.
    /// </summary>
    public void UpdateReoccuringRaid()
    {
        if (Account.Settings.StartGuildRaidDateTime < System.DateTime.Now ||
            Account.Settings.StartGuildRaidDateTime > System.DateTime.Now.AddHours(12))
        {
            if (Account.Settings.StartReoccuringGuildRaid)
            {
                // Re-arms the raid flag that the raid handler clears after a successful start.
                Account.Settings.StartGuildRaid = true;
                // The search starts at today at the configured time of day and steps a day at a
                // time to the configured weekday at a time still ahead. Example: on a Monday with
                // Wednesday 20:00 configured, the candidate starts at Monday 20:00 and the loop
                // steps to Wednesday 20:00; on a Wednesday at 10:00 it stays at today 20:00.
                System.DateTime newTime = System.DateTime.Today.Add(Account.Settings.StartReoccuringGuildRaidTime);
                while (newTime.DayOfWeek != Account.Settings.StartReoccuringGuildRaidDay || newTime < System.DateTime.Now)
                {
                    newTime = newTime.AddDays(1);
                }

                Account.Settings.StartGuildRaidDateTime = newTime;
            }
        }
    }

    public AccountTimers(Account acc) : base("AccountTimers", acc)
    {
        FortressTimer             =  new System.Timers.Timer { AutoReset = true };
        FortressTimer.Elapsed     += FortressTimer_Elapsed;
        UnderworldTimer           =  new System.Timers.Timer { AutoReset = true };
        UnderworldTimer.Elapsed   += UnderworldTimer_Elapsed;
        // AutoReset is left at its default, so the raid timer keeps ticking; the handler's
        // four-minute window and the cleared StartGuildRaid flag stop repeated starts.
        GuildRaidTimer            =  new System.Timers.Timer();
        GuildRaidTimer.Elapsed    += GuildRaidTimer_Elapsed;
        UpdateReoccuringRaid();
        if (Account.Settings.StartGuildRaid)
        {
            // Only a raid that is still ahead, or at most four minutes late, gets an interval
            // computed from the planned time; a later raid keeps the timer's default interval.
            if (System.DateTime.Now <= Account.Settings.StartGuildRaidDateTime.AddMinutes(4))
            {
                double diffMs = Account.Settings.StartGuildRaidDateTime.Subtract(System.DateTime.Now).TotalMilliseconds;
                // Timer intervals must be positive, so a raid that is already due within the
                // window gets 1000 ms. Example: a raid planned 30 seconds ahead gives 30000 ms,
                // and one planned two minutes ago gives a negative difference and so 1000 ms.
                GuildRaidTimer.Interval = diffMs > 0 ? diffMs : 1000;
            }
        }

        AllTimers = [UnderworldTimer, FortressTimer, GuildRaidTimer];
    }

    public void StartAll()
    {
        foreach (System.Timers.Timer? timer in AllTimers)
        {
            timer?.Start();
        }
    }

    public void StopAll()
    {
        foreach (var t in AllTimers)
        {
            StopTimer(t);
        }
    }

    /// <summary>
    /// The property pattern also skips a null timer, and an already stopped timer is left alone.
    /// </summary>
    public static void StopTimer(System.Timers.Timer timer)
    {
        if (timer is { Enabled: true })
        {
            timer.Stop();
        }
    }

    /// <summary>
    /// Pauses all timers until the given date
    /// </summary>
    /// <param name="until">If any timer is empty before that, it will be called first</param>
    public void PauseTimers(System.DateTime until)
    {
        // Collects one deferred restart per running timer; the restarts run together when the
        // pause ends.
        List<Action> restarts = [];
        foreach (var t in AllTimers)
        {
            if (t is { Enabled: true })
            {
                t.Stop();
                // Remembers the interval the timer had before stopping, so its normal rhythm is
                // restored afterwards.
                double remainingTime = t.Interval;
                // A timer whose next tick would have fallen inside the pause runs at once when the
                // pause ends.
                bool triggerImmediately = System.DateTime.Now.AddMilliseconds(t.Interval) < until;
                if (t == GuildRaidTimer) // don't start the raid early
                {
                    // The raid timer is instead restarted with the time from the pause end to the
                    // planned raid. Example: pausing until 19:00 with a raid at 20:00 restarts it
                    // with a one-hour interval. A raid due by the pause end is run at once, and
                    // the timer keeps its interval.
                    double untilRaid = (Account.Settings.StartGuildRaidDateTime - until).TotalMilliseconds;
                    triggerImmediately = untilRaid <= 0;
                    remainingTime = triggerImmediately ? remainingTime : untilRaid;
                }

                restarts.Add(() =>
                {
                    StartTimer(t, triggerImmediately, remainingTime);
                });
            }
        }

        // If no timer was running, there is nothing to resume, so no helper timer is created.
        if (restarts.Count == 0)
        {
            return;
        }

        // Math.Max keeps the helper interval positive even when the pause end is already past.
        // The helper fires once and is then disposed; an account stopped during the pause keeps
        // its timers stopped.
        System.Timers.Timer timer = new System.Timers.Timer
        {
            Interval = Math.Max(1, (until - System.DateTime.Now).TotalMilliseconds),
            AutoReset = false
        };
        timer.Elapsed += (_, _) =>
        {
            timer.Dispose();
            if (!Account.IsStarted)
            {
                return;
            }

            foreach (Action restart in restarts)
            {
                restart();
            }
        };
        timer.Start();
    }

    /// <summary>
    /// Starts the timer with a non-zero interval and automatically triggers the elapsed event if specified
    /// </summary>
    /// <param name="timer">Timer to start</param>
    /// <param name="triggerImmediately">Whether the timer should elapse immediately. Useful if you want to ignore interval and start immediately</param>
    /// <param name="interval">Sets the timer's interval to this; MIN 1ms, MAX int.MaxValue</param>
    public void StartTimer(System.Timers.Timer timer, bool triggerImmediately, double interval = 0)
    {
        // Returning here keeps a running timer's countdown intact; setting the same interval again
        // would restart it.
        if (interval > 0 && timer.Enabled && interval == timer.Interval)
        {
            return; // Don't update startTime if it's already enabled and same interval
        }

        if (interval > 0)
        {
            // Clamps to int.MaxValue because a timer rejects larger intervals; that limit is
            // roughly 24.8 days.
            timer.Interval = interval > int.MaxValue ? int.MaxValue : interval;
        }
        else
        {
            // A zero or negative interval becomes 1 ms, so the timer fires almost at once.
            timer.Interval = 1;
        }

        // On a timer that is already running, only the interval changes above and
        // triggerImmediately is ignored; the immediate call happens only when the timer is started
        // here.
        if (!timer.Enabled)
        {
            timer.Start();
            if (triggerImmediately)
            {
                CallElapsed(timer);
            }
        }
    }

    /// <summary>
    /// Runs the matching handler synchronously on the caller's thread with null arguments, which
    /// the handlers never read; an unknown timer does nothing.
    /// </summary>
    public void CallElapsed(System.Timers.Timer timer)
    {
        if (timer == FortressTimer)
        {
            FortressTimer_Elapsed(null, null);
        }
        else if (timer == GuildRaidTimer)
        {
            GuildRaidTimer_Elapsed(null, null);
        }
        else if (timer == UnderworldTimer)
        {
            UnderworldTimer_Elapsed(null, null);
        }
    }

    private void FortressTimer_Elapsed(object? sender, System.Timers.ElapsedEventArgs? e)
    {
        try
        {
            // Returns without stopping, so the timer keeps ticking and gathering resumes by itself
            // once fortress work is allowed again.
            if (Account.Settings.GatherFortressItems == FortressItemType.None
                || Account.Taskers.Fortress.isNowNoFortressTime())
            {
                return;
            }

            // A zero gather time or an account that is not started stops the timer entirely;
            // something outside must restart it.
            if (Account.Settings.GatherFortressTime.TotalMilliseconds == 0 || !Account.IsStarted)
            {
                StopTimer(FortressTimer);
                return;
            }

            // Both bounds come from MinWaitTime, with min at least 0 and max at least 1. Example:
            // a MinWaitTime of 500 gives min 500 and max 500, and Random.Next(500, 500) returns
            // 500.
            int min = Math.Max(GlobalSettings.Settings.MinWaitTime, 0);
            int max = Math.Max(GlobalSettings.Settings.MinWaitTime, 1);
            if (min > max)
            {
                min = max;
            }

            // Reschedules only when the current interval lies outside the gather time plus min to
            // max. Example: with a gather time of 3600000 ms and a MinWaitTime of 500, any
            // interval other than 3600500 is reset to 3600500.
            if ((FortressTimer.Interval > (Account.Settings.GatherFortressTime.TotalMilliseconds + max))
                || (FortressTimer.Interval < (Account.Settings.GatherFortressTime.TotalMilliseconds + min)))
            {
                StopTimer(FortressTimer);
                StartTimer(FortressTimer, false,
                    Account.Settings.GatherFortressTime.TotalMilliseconds + System.Random.Shared.Next(min, max));
            }

            // Repeats the no-fortress check after rescheduling, so the timer stops if the
            // forbidden window has begun.
            bool timerShouldStop = Account.Taskers.Fortress.isNowNoFortressTime();
            if (Account.Settings.GatherFortressItems == FortressItemType.None || timerShouldStop)
            {
                StopTimer(FortressTimer);
            }
            else
            {
                // A finished expansion is completed before gathering.
                if (Account.Fortress.ExpandFinishedAlready)
                {
                    Account.Fortress.Buildings[Account.Fortress.ExpandBuilding].finishBuild(false);
                }

                foreach (FortressItemType fit in Account.Settings.GatherFortressItems.GetFlags()
                             .Where(f => (FortressItemType)f != FortressItemType.None)
                             .OfType<FortressItemType>())
                {
                    // First throws if no building produces this item type; only
                    // NotLoggedInException is caught here, so that exception leaves the handler.
                    FortressBuilding building = Account.Fortress.Buildings.Values.First(b => b.ItemType == fit);
                    // Gathering is skipped for every building while ExpandFinishedAlready is set,
                    // and always for the building being expanded.
                    if (building.Level > 0 && // Check if building is built
                        (!Account.Fortress.ExpandFinishedAlready) &&
                        // Not to interfere with finishing the build of its wonder
                        (Account.Fortress.ExpandBuilding != building.BuildingType)
                       )
                    {
                        Account.Fortress.Resources[fit].Gather();
                    }
                }

                // Completes a finished gem search after gathering; the cast requires the gem mine
                // entry to be a FortressBuildingGemMine.
                if (Account.Fortress.GemSearchFinishedAlready)
                {
                    ((FortressBuildingGemMine)Account.Fortress.Buildings[FortressBuildingType.GemMine]).finishSearch(false);
                }
            }
        }
        catch (NotLoggedInException)
        {
            // Cancel, as we can only continue once the account is logged in again
        }
    }

    private void GuildRaidTimer_Elapsed(object? sender, System.Timers.ElapsedEventArgs? e)
    {
        try
        {
            // The timer is not stopped here, so a later tick retries once sleep time is over.
            if (GlobalSettings.Settings.IsCurrentlySleepNightTime)
            {
                return; // Wait until user config allows us to work
            }

            Account.Log.writeLog("Just reached the elapsed event of raid timer", LogWeight.Debug, LogSource.Guild);
            // The raid is started only once the planned time has been reached and only while the
            // flag is set and the account has a guild.
            if (Account.Settings.StartGuildRaid
                && Account.Guild is not null
                && System.DateTime.Now >= Account.Settings.StartGuildRaidDateTime)
            {
                // Starts the raid at most four minutes late; later ticks outside this window do
                // nothing.
                if (System.DateTime.Now <= Account.Settings.StartGuildRaidDateTime.AddMinutes(4))
                {
                    StartFightResult result = Guild.StartRaid(Account);
                    switch (result)
                    {
                        case StartFightResult.ERR_GUILD_FIGHT_TOO_EXPENSIVE:
                            Account.Log.writeLog(Resources.ErrGuildFightTooExpensive, LogWeight.Info, LogSource.Guild);
                            break;
                        case StartFightResult.ERR_NO_PERMISSION:
                            Account.Log.writeLog(Resources.ErrGuildRaidNoPermission, LogWeight.Warn, LogSource.Guild);
                            break;
                        case StartFightResult.Ok:
                            Account.Log.writeLog(
                                string.Format(Resources.RaidStarted, Account.Guild.NextRaid.ToLocalizedString()),
                                LogWeight.Info, LogSource.Guild);
                            // Clearing the flag only on success stops later ticks from starting
                            // again, while the other results leave it set so a tick inside the
                            // window can retry. A recurring raid is planned again.
                            Account.Settings.StartGuildRaid = false;
                            UpdateReoccuringRaid();
                            break;
                        default:
                            Account.Log.writeLog(Resources.ErrGuildFight + ": " + result,
                                LogWeight.Error, LogSource.Guild);
                            break;
                    }
                }
            }
        }
        catch (NotLoggedInException)
        {
            // Cancel, as we can only continue once the account is logged in again
        }
    }

    private void UnderworldTimer_Elapsed(object? sender, System.Timers.ElapsedEventArgs? e)
    {
        try
        {
            if (GlobalSettings.Settings.IsCurrentlySleepNightTime)
            {
                return; // Wait until user config allows us to work
            }

            // Unlike the fortress handler, this stops the timer when underworld gathering is off
            // or not allowed, so it does not resume by itself.
            if (Account.Settings.GatherUnderworldItems == UnderworldItemType.None
                || Account.Taskers.Underworld.isNowNoUnderworldTime()
                || !Account.Underworld.IsEnabled)
            {
                StopTimer(UnderworldTimer);
                return;
            }

            if (Account.Settings.GatherUnderworldTime.TotalMilliseconds == 0)
            {
                StopTimer(UnderworldTimer);
                return;
            }

            // Both bounds end up equal to the smaller of MinWaitTime and 1000. Example: a
            // MinWaitTime of 3000 gives a max of 1000, min is lowered to 1000, and the extra delay
            // is 1000 ms.
            int min = GlobalSettings.Settings.MinWaitTime;
            int max = Math.Min(GlobalSettings.Settings.MinWaitTime, 1000);
            if (min > max)
            {
                min = max;
            }

            // Unlike the fortress handler, this restarts the timer on every tick with a fresh
            // interval.
            StopTimer(UnderworldTimer);
            StartTimer(UnderworldTimer, false,
                Account.Settings.GatherUnderworldTime.TotalMilliseconds + System.Random.Shared.Next(min, max));
            if (Account.Underworld.ExpandFinishedAlready)
            {
                // A finished expansion is completed before gathering.
                Account.Underworld.Buildings[Account.Underworld.ExpandBuilding].finishBuild();
            }

            // Go through each selected underworld resource
            foreach (UnderworldItemType fit in Account.Settings.GatherUnderworldItems.GetFlags()
                         .OfType<UnderworldItemType>())
            {
                if (fit != UnderworldItemType.None)
                {
                    // First throws if no building matches the item type, and that exception is not
                    // caught here.
                    UnderworldBuilding building = Account.Underworld.Buildings.Values.First(b => b.ItemType == fit);
                    if (building.Level > 0)
                    {
                        // Don't gather from the building that is being expanded (unless it is a gold pit with already level 25)
                        if (Account.Underworld.ExpandBuilding == UnderworldBuildingType.None
                            || Account.Underworld.ExpandBuilding != building.BuildingType
                            || fit is UnderworldItemType.Gold && Account.Underworld.Buildings[UnderworldBuildingType.GoldPit].Level >= 25
                           )
                        {
                            Account.Underworld.Resources[fit].Gather();
                        }
                    }
                }
            }
        }
        catch (NotLoggedInException)
        {
            // Cancel, as we can only continue once the account is logged in again
        }
    }
}
