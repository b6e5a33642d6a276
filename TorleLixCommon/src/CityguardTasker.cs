/*
 * Starts city guard work for a number of hours that fits the configured watch window, the tavern
 * quest start and the global sleep-night window. doCityguard checks the preconditions, then
 * optionally spends gold on skills and guild upgrades, then calls calculateTime and work and
 * stores the hours on the account. calculateTime works with times of day. It uses realWorkTime to
 * shift a duration by one day whenever it falls outside zero to under twenty-four hours, and it
 * caps the result at 10.
 */
using TorleLix.Properties;

namespace TorleLix.Common;

public class CityguardTasker(Account a) : CityTasker(a)
{
    public static readonly TimeSpan ONEDAY = new(24, 0, 0);
    public static readonly TimeSpan MIDNIGHT = new(0, 0, 0);

    protected override LogSource LogSource => LogSource.CityGuard;

    public void doCityguard() {
        if(!this.isCityguardAllowed()) {
            return;
        }

        if(this.Settings.Skills &&
            this.Settings.SkillTimeMode.HasFlag(SkillTimeMode.BeforeCityGuard)) {
            this.RefAccount.SkillTool.skill(this.RefAccount.EffectiveGold);
        }

        var citguardTime = this.calculateTime();
        // Guild upgrades need a guild and at least one of the two upgrade settings. With
        // GuildDonateAllLongCityGuardOnly set, they also need a shift of six hours or more.
        if(this.RefAccount.Guild != null && (citguardTime >= 6 || !this.Settings.GuildDonateAllLongCityGuardOnly) && (this.Settings.GuildUpgradeTreasure || this.Settings.GuildUpgradeMaster)) {
            this.RefAccount.upgradeGuildBuildings();
        }

        // A result of zero hours sends nothing, and a refused start leaves WorkHours unchanged.
        if(citguardTime > 0 && this.work(citguardTime)) {
            this.RefAccount.WorkHours = citguardTime;
        }
    }

    public bool work(int hours) {
        var resp = this.RefAccount.Send(new CityGuardCommand(hours));
        if(resp.IsError) {
            this.LogError("Could not start city guard: " + resp.ErrorString);
        } else {
            this.LogInfo(string.Format(Resources.StadtwacheAngefangen, hours));
        }
        return !resp.IsError;
    }

    /// <summary>
    /// Example: window 08:00 to 20:00, TownWatchHours 8, now 14:00, tavern start at midnight,
    /// sleep-night off. Now is inside the window and 14:00 plus 8 hours is 22:00, past 20:00, so
    /// the shift is cut to 6 hours and 6 is returned.
    /// </summary>
    public short calculateTime() {
        TimeSpan startArbeit = this.Settings.TownWatchFrom, endeArbeit = this.Settings.TownWatchUntil;
        var stdArbeit = this.Settings.TownWatchHours;
        var tavernMissionsStarten = this.Settings.TavernQuestStart;
        // arbeitszeit starts at the full configured hours; only the early-end check uses the value
        // capped at 10.
        TimeSpan nowTime = DateTime.Now.TimeOfDay, arbeitszeit = TimeSpan.FromHours(stdArbeit), früheresEnde = nowTime.Add(TimeSpan.FromHours(Math.Min(stdArbeit, 10)));

        if(nowTime.isTimeBetween(startArbeit, endeArbeit)) {
            if(früheresEnde > endeArbeit) {
                arbeitszeit = realWorkTime((endeArbeit - nowTime));
            }
        } else if(startArbeit < endeArbeit) {
            // Outside a window that starts and ends on the same day, the shift lasts until the
            // window opens. For example, now 06:00 and start 08:00 gives 2 h + 24 h = 26 h, which
            // realWorkTime turns into 2 hours.
            arbeitszeit = realWorkTime(startArbeit - nowTime + ONEDAY);
        } else if(endeArbeit != startArbeit) {
            // Outside an overnight window, the shift is the window's length. For 22:00 to 06:00
            // that is -16 h + 24 h = 8 hours.
            arbeitszeit = (endeArbeit - startArbeit) + ONEDAY;
        }
        // A TavernQuestStart of midnight means no limit. Otherwise the shift is capped at the time
        // left until the tavern start: now 14:00 and start 18:00 gives 4 hours.
        if(!tavernMissionsStarten.Equals(MIDNIGHT)) {
            arbeitszeit = TimeSpan.FromTicks(Math.Min(realWorkTime(tavernMissionsStarten - nowTime + ONEDAY).Ticks, arbeitszeit.Ticks));
        }
        TimeSpan endedTime = realWorkTime(nowTime + arbeitszeit);
        if(GlobalSettings.Settings.SleepNight && endedTime.isTimeBetween(GlobalSettings.Settings.SleepNightStart, GlobalSettings.Settings.SleepNightEnd)) {
            // If the shift would end inside the sleep window, it ends at the sleep end when now is
            // already inside the window. Otherwise it is cut to whole hours that end at least five
            // minutes before sleep starts.
            arbeitszeit = nowTime.isTimeBetween(GlobalSettings.Settings.SleepNightStart, GlobalSettings.Settings.SleepNightEnd) ? realWorkTime(GlobalSettings.Settings.SleepNightEnd - nowTime) : TimeSpan.FromHours(Math.Floor(realWorkTime(GlobalSettings.Settings.SleepNightStart.Subtract(TimeSpan.FromMinutes(5)) - nowTime).TotalHours));
        }
        // While now is inside the sleep window, the shift can only grow, up to the time until the
        // sleep end, and is never shortened here.
        if(GlobalSettings.Settings.SleepNight && nowTime.isTimeBetween(GlobalSettings.Settings.SleepNightStart, GlobalSettings.Settings.SleepNightEnd)) {
            var untilSleepEnd = realWorkTime(GlobalSettings.Settings.SleepNightEnd - nowTime + ONEDAY);
            arbeitszeit = untilSleepEnd < arbeitszeit ? arbeitszeit : untilSleepEnd;
        }
        // Rounds half away from zero, so 4.5 hours becomes 5, and then caps the result at 10.
        return (short)Math.Min(10, Math.Round(arbeitszeit.TotalHours, MidpointRounding.AwayFromZero));
    }

    /// <summary>
    /// Examples: 26 hours becomes 2, and -3 hours becomes 21. A duration under one hour stays, so
    /// 30 minutes left until the window end stay 30 minutes.
    /// </summary>
    private static TimeSpan realWorkTime(TimeSpan workTime) {
        if(workTime.TotalHours >= 24) {
            return workTime - ONEDAY;
        }

        if(workTime.TotalHours < 0) {
            return workTime + ONEDAY;
        }

        return workTime;
    }

    /// <summary>
    /// City guard is blocked when the setting is off, when another action is running, or while
    /// tavern work is still possible and unfinished. It is also blocked, if configured, until
    /// ArenaXP reaches 10.
    /// </summary>
    private bool isCityguardAllowed() {
        if(!this.Settings.TownWatch) {
            return false;
        }

        if(this.RefAccount.CurrentAction != ActionType.None) {
            return false;
        }

        if(this.IsTavernPossible() && !this.IsTavernFinished()) {
            return false;
        }

        if(this.Settings.NoTownWatchBeforeTenArenaWins && this.RefAccount.ArenaXP < 10) {
            return false;
        }

        return true;
    }
}
