/*
 * Runs the guild duties of one account. A throttled entry point starts a single background task:
 * it waits a random time, joins the next scheduled attack or defense, and then enters the guild
 * portal if that is enabled. Separate public calls start attacks on favourite guilds inside
 * configured daily windows and spend hydra battles. All of them read the shared Guild, account and
 * Settings state of RefAccount. The portal wait depends on whether the fight step actually
 * registered, and the excuse methods return null when joining is allowed, or a localized reason
 * otherwise.
 */
namespace TorleLix.Common;

public class GuildTasker(Account a) : Tasker(a)
{
    protected override LogSource LogSource => LogSource.Guild;

    public Guild Guild => RefAccount.Guild;
    /// <summary>
    /// Time of the last StartGuildFightsTask pass. It starts at DateTime.MinValue, so the first
    /// call always runs.
    /// </summary>
    private DateTime LastGuildTry;
    /// <summary>
    /// Starts completed so the first call can launch a run; at most one DoGuildFights run is kept
    /// in flight.
    /// </summary>
    private Task GuildFighterTask = Task.CompletedTask;

    public void StartGuildFightsTask()
    {
        // Calls within 60.5 minutes of the last attempt return at once. The stamp is set before
        // the guild check, so an account without a guild is also checked only once per window.
        if (LastGuildTry.AddMinutes(60.5) > DateTime.Now)
        {
            return;
        }
        LastGuildTry = DateTime.Now;
        if (RefAccount.Guild == null)
        {
            LogInfo(Properties.Resources.NoGuild);
            return;
        }
        if (GuildFighterTask?.IsCompleted == false)
        {
            return;
        }
        // Runs on the thread pool. Any exception is stored in the task, which is not awaited here.
        GuildFighterTask = Task.Run(DoGuildFights);
    }

    public async Task DoGuildFights()
    {
        // True only when a fight was waited for and registration was attempted. In that case the
        // portal uses the user's wait range instead of a delay under one minute.
        var guildFightResult = await ReadyGuildFights();

        if (Settings.GuildPortal && !RefAccount.PortalFought)
        {
            await DoGuildPortal(guildFightResult);
        }
        if (!Settings.GuildPortal && !Settings.GuildFights)
        {
            LogDebug("Not configured to join guild fights or portal.");
        }
    }

    private async Task<bool> ReadyGuildFights()
    {
        if (!Settings.GuildFights)
        {
            return false;
        }

        if (!ShouldCheckForGuildFights())
        {
            LogDebug(Properties.Resources.LogNotNeededToCheckForGuildFights);
            return false;
        }

        var earliest = GetEarliestFight();
        if (!earliest.HasValue)
        {
            return false;
        }
        var wait = CalculateWaitTime(earliest.Value);

        LogInfo(string.Format(Properties.Resources.GuildFightWait, wait.ToString("hh\\:mm\\:ss")));
        // The wait can last many minutes, so the account may have stopped and the guild data may
        // be stale when it ends; the checks that follow handle both.
        if (wait > TimeSpan.Zero)
        {
            await Task.Delay(wait);
        }
        if (!RefAccount.IsActive)
        {
            return false;
        }

        LogInfo(Properties.Resources.GuildCheckFights);
        // The guild data is refreshed because the fight found before the wait may be gone, or both
        // sides may have been joined meanwhile.
        Guild.update();
        if (!GetEarliestFight().HasValue)
        {
            LogDebug($"Waited to join guild Fight with earliest fight at {earliest}, but this fight doesn´t exist anymore...'");
            return false;
        }

        // A short 100–499 ms jitter before the join commands are sent.
        await Task.Delay(Random.Shared.Next(100, 500));
        LogInfo(Properties.Resources.GuildFightWaitDone);
        // automatic: true makes a too-recent guild membership return quietly instead of throwing.
        RegisterForGuildFights(automatic: true);
        return true;
    }

    private bool ShouldCheckForGuildFights()
    {
        // If we just joined the guild, this value may not be set yet, so assume we did not yet check for guild fights in a long time
        var randomOffset = TimeSpan.FromMinutes(Random.Shared.Next(5, 30) + 90);
        var currentTime = DateTime.Now;
        // The check is skipped only when the account already takes part in both attack and defense
        // and neither fight is older than the random offset of 95–119 minutes. A default or
        // long-past time makes the sum fall behind now, which forces a check.
        if (RefAccount.AttackStatus == GuildPlayer.AttackState.Both
            && Guild.NextFight + randomOffset > currentTime
            && Guild.NextDefense + randomOffset > currentTime)
        {
            return false;
        }

        return true;
    }

    private TimeSpan CalculateWaitTime(DateTime nextFight)
    {
        // make sure user config value is positive
        int userMaxWaitMinutes = Math.Max(1, Settings.GuildMaxWaitTime);
        // make sure user config is not higher than max wait
        int userMinWaitMinutes = Math.Min(Settings.GuildMinWaitTime, userMaxWaitMinutes);

        // this is a simple optimization to leave more time to manual attaching, after requirements have been met
        int randomWaitMinutes = Random.Shared.Next(userMinWaitMinutes, userMaxWaitMinutes);

        // make sure we attach at least 10 minutes before the due time
        int timeUntilAttach = (int)(nextFight - DateTime.Now).TotalMinutes;
        // Example: a fight 40 minutes away with settings 5 and 20. timeUntilAttach is 40, so the
        // due limit is 30. Next excludes its upper bound, so the random pick lies in 5..19; say
        // 12. The wait is then 12 minutes plus 0–59 seconds. A fight 70 minutes away gives 70.
        int timeUntilDueAttach = Math.Max(0, timeUntilAttach - 10);
        int minutesToAttach = Math.Min(randomWaitMinutes, timeUntilDueAttach);

        // When under a minute is left, the minute part is already capped to 0, so no seconds are
        // added and the wait is zero.
        int seconds = timeUntilAttach == 0 ? 0 : Random.Shared.Next(0, 60);

        return TimeSpan.FromSeconds((minutesToAttach * 60) + seconds);
    }

    private DateTime? GetEarliestFight()
    {
        var account = RefAccount;
        // Null when the account already joined both sides, so ReadyGuildFights has nothing to wait
        // for.
        if (account.AttackStatus == GuildPlayer.AttackState.Both)
        {
            return null;
        }

        DateTime? earliestFight = null;

        // An attack counts only if it lies ahead, has a known target guild, and the account has
        // not joined it yet. The defense check below mirrors this, and the earlier of the two
        // times wins.
        if (Guild.NextFight > DateTime.Now && Guild.AttackedGuildID > 0 && account.AttackStatus != GuildPlayer.AttackState.Fight)
        {
            earliestFight = Guild.NextFight;
        }

        if (Guild.NextDefense > DateTime.Now && Guild.AttackingGuildID > 0 && account.AttackStatus != GuildPlayer.AttackState.Defense)
        {
            if (earliestFight == null || Guild.NextDefense < earliestFight)
            {
                earliestFight = account.Guild.NextDefense;
            }
        }

        return earliestFight;
    }

    public async Task DoGuildPortal(bool useSettingDelay)
    {
        // A finished portal turns the portal setting off, so later DoGuildFights runs no longer
        // call this method.
        if (Guild.Portal.isCompleted)
        {
            RefAccount.PortalFought = true;
            LogInfo(Properties.Resources.GuildPortalFinish);
            Settings.GuildPortal = false;
            return;
        }

        if (RefAccount.PortalFought)
        {
            LogDebug("Already fought portal");
            return;
        }
        if (!Settings.GuildPortal || RefAccount.Level < 99)
        {
            return;
        }
        // No portal attempt is made during the first day after joining the guild; this check
        // compares against UtcNow.
        if (DateTime.UtcNow <= RefAccount.JoinedGuild.AddDays(1))
        {
            return;
        }
        if (Settings.GuildPortalAfterQuests && !IsAfterQuests())
        {
            return;
        }

        // make sure user config value is positive
        int userMaxWaitMinutes = Math.Max(1, Settings.GuildMaxWaitTime);
        // make sure user config is not higher than max wait
        int userMinWaitMinutes = Math.Min(Settings.GuildMinWaitTime, userMaxWaitMinutes);

        // With useSettingDelay the wait is whole minutes from the user range, for example 5..19
        // for settings 5 and 20. Otherwise NextDouble gives a random fraction of one minute, under
        // 60 seconds.
        var wait = TimeSpan.FromMinutes(useSettingDelay ? Random.Shared.Next(userMinWaitMinutes, userMaxWaitMinutes) : Random.Shared.NextDouble());
        LogInfo(string.Format(Properties.Resources.GuildPortalWait, wait.ToString("hh\\:mm\\:ss")));
        if (wait > TimeSpan.Zero)
        {
            await Task.Delay(wait);
        }
        if (!RefAccount.IsActive)
        {
            return;
        }

        var response = GuildPortal.enter(RefAccount);
        // A null response is reported the same way as an error response.
        if (response == null || response.IsError)
        {
            var message = response == null ? "Response is null" : response.ErrorString;
            LogWarn(string.Format(Properties.Resources.GuildPortalFailure, message));
        }
    }

    public void DoGuildAttack()
    {
        // Runs only when no own attack is scheduled, that is, when the stored next-fight time is
        // already past.
        if (Guild == null || Guild.NextFight >= DateTime.Now)
        {
            return;
        }

        //if it's time for a guild fight and setting is enabled to start a guild fight then attack the favorite guilds
        if (!isTimeForGuildAttack())
        {
            return;
        }

        // Empty names are dropped and the order is shuffled, so repeated runs do not always start
        // with the same favourite.
        var favorites = Settings.GuildFightsFavoriteGuilds.Where(s => !string.IsNullOrEmpty(s)).OrderBy(_ => Random.Shared.Next()).ToList();
        var success = false;
        // The loop walks this local copy, so removing a name from the settings below does not
        // disturb it.
        foreach (var guildName in favorites)
        {
            var target = Guild.GetOtherGuild(RefAccount.Server, guildName);
            if (target == null) continue;
            target.update();
            // A target whose defense time lies ahead is already being attacked, so it is skipped
            // without a request.
            if (target.NextDefense >= DateTime.Now)
            {
                LogInfo(string.Format(Properties.Resources.ErrGuildUnderAttack, guildName));
                continue;
            }

            var res = Guild.StartGuildFight(target, RefAccount);
            switch (res)
            {
                case StartFightResult.ERR_GUILD_ALREADY_UNDER_ATTACK:
                    LogInfo(string.Format(Properties.Resources.ErrGuildUnderAttack, guildName));
                    continue;
                case StartFightResult.ERR_GUILD_FIGHT_TOO_EXPENSIVE:
                    LogError(Properties.Resources.ErrGuildFightTooExpensive);
                    continue;
                case StartFightResult.ERR_GUILD_NOT_FOUND:
                    // An unknown guild is removed from the saved favourites, so it is not tried
                    // again.
                    Settings.GuildFightsFavoriteGuilds = Settings.GuildFightsFavoriteGuilds.Where(a => a != guildName).ToArray();
                    LogWarn(string.Format(Properties.Resources.ErrGuildNotFound, guildName));
                    continue;
                case StartFightResult.ERR_NO_PERMISSION:
                    LogWarn(Properties.Resources.ErrGuildFightNoPermission);
                    continue;
                case StartFightResult.Ok:
                    break;
                default:
                    continue;
            }
            // Reached only for Ok; every other result moves on to the next favourite. One planned
            // attack ends the loop.
            success = true;
            LogInfo(string.Format(Properties.Resources.GuildAttackPlanned, guildName, RefAccount.Guild?.Name));
            break;
        }
        if (!success)
        {
            LogWarn(Properties.Resources.WarnNoGuildFightStarted);
        }
    }

    public bool isTimeForGuildAttack()
    {
        DateTime nowTime = DateTime.Now;

        //should fight for guild raid is active
        if (Settings.StartGuildRaid && nowTime.AddHours(12) >= Settings.StartGuildRaidDateTime)
        {
            // Example: a raid set for 18:00 blocks attacks from 06:00 until 18:04:30. After that,
            // the normal windows below decide.
            if (nowTime < Settings.StartGuildRaidDateTime.Add(new TimeSpan(0, 4, 30)))
                return false;
        }

        // time to attack with 1.5 hours to spare
        if (Settings.StartGuildFight2 &&
            nowTime.TimeOfDay.isTimeBetween(Settings.StartGuildFightsTime2, Settings.StartGuildFightsTime2.Add(new TimeSpan(1, 30, 0)), false))
        {
            // Slot 2 is refused when slot 1 is also on and the time has reached slot 1 plus 14
            // hours. Example: with slot 1 at 08:00 the limit is 22:00, so a run at 20:30 returns
            // true.
            if (Settings.StartGuildFight1 == false || nowTime.TimeOfDay < Settings.StartGuildFightsTime1 + TimeSpan.FromDays(1) - TimeSpan.FromHours(10))
            {
                return true;
            }
            else
            {
                LogWarn(string.Format(Properties.Resources.GuildFightErrorTime, 2, 1, Properties.Resources.morgen));
            }
        }

        // Slot 1 needs its own switch, a time before slot 2 when slot 2 is on, and a time no more
        // than 90 minutes after slot 1.
        if (!(Settings.StartGuildFight1 && (Settings.StartGuildFight2 == false || nowTime.TimeOfDay < Settings.StartGuildFightsTime2)
            && nowTime.TimeOfDay.isTimeBetween(Settings.StartGuildFightsTime1, Settings.StartGuildFightsTime1 + new TimeSpan(1, 30, 0), false)))
        {
            return false;
        }

        // Example: slot 1 at 08:00 and now 08:30. With slot 2 at 20:00 the limit is 10:00, so the
        // attack starts. With slot 2 at 16:00 the limit is 06:00, so it warns and returns false.
        if (!Settings.StartGuildFight2 || nowTime.TimeOfDay < Settings.StartGuildFightsTime2 - TimeSpan.FromHours(10))
        {
            return true;
        }
        LogWarn(string.Format(Properties.Resources.GuildFightErrorTime, 1, 2, Properties.Resources.heute));

        return false;
    }

    public void RegisterForGuildFights(bool automatic)
    {
        // During the first day after joining, automatic calls simply return, while manual calls
        // throw with a message for the user.
        if (DateTime.Now <= RefAccount.JoinedGuild.AddDays(1))
        {
            if (automatic)
            {
                return;
            }
            else
            {
                throw new InvalidOperationException(Properties.Resources.Erstnach24Stunden);
            }
        }
        if (!RefAccount.IsStarted || !RefAccount.IsLoggedIn)
        {
            return;
        }
        // A poll is sent first; if it fails, neither the attack nor the defense is joined.
        var preResponse = RefAccount.Send(new PollCommand());
        if (preResponse.IsError)
        {
            return;
        }

        // Attack and defense are handled independently, so a refused or failed attack join still
        // lets the defense join run.
        var excuse = GetAttackExcuse();
        if (excuse == null)
        {
            var response = RefAccount.Send(new JoinAttackCommand());
            // This particular error text is logged as an error together with the guild state;
            // other errors only warn.
            if (response.ErrorString == "group does not exist")
            {
                LogError($"Could not join guild attack for unknown reasons. Info: Current Guild: {Guild?.Name}, Attacked Guild: {Guild?.AttackedGuildID}, Time: {Guild?.NextFight}, Now: {DateTime.Now}");
            }
            else if (response.IsError)
            {
                LogWarn("Could not join guild attack: " + response.ErrorString);
            }
            else
            {
                // The second value is the attacked guild's name. For a raid with no attacked guild
                // it is the localized next raid, and otherwise it is empty.
                LogInfo(string.Format(Properties.Resources.Gildenkampfmeldung, Guild.NextFight.ToString(),
                    Guild.AttackedGuild == null ? Guild.IsRaid ? Guild.NextRaid.ToLocalizedString() : "" : Guild.AttackedGuild.Name));
            }
        }
        else
        {
            LogInfo(string.Format(Properties.Resources.GuildFightWaitDoneNoAttack, excuse));
        }

        var defenseExcuse = GetDefenseExcuse();
        if (defenseExcuse == null)
        {
            var response = RefAccount.Send(new JoinDefenseCommand());
            if (response.ErrorString == "group does not exist")
                LogError($"Could not join guild defense for unknown reasons. Info: Current Guild: {Guild?.Name}, Attacking Guild: {Guild?.AttackingGuildID}, Time: {Guild?.NextDefense}, Now: {DateTime.Now}");
            else if (response.IsError)
                LogWarn("Could not join guild defense: " + response.ErrorString);
            else if (Guild != null)
                LogInfo(string.Format(Properties.Resources.Gildenverteidigungmeldung,
                    Guild.NextDefense.ToString(), Guild.AttackingGuild != null ? Guild.AttackingGuild.Name : ""));
        }
        else
            LogInfo(string.Format(Properties.Resources.GuildFightWaitDoneNoDefense, defenseExcuse));
    }

    public string GetAttackExcuse()
    {
        // The checks run in this order, and the first one that fails supplies the reason. Null
        // means the account may join.
        if (Guild.NextFight <= DateTime.Now)
        {
            return Properties.Resources.GuildFightErrorNotInFuture;
        }
        // Raids and attacks are each allowed by a separate setting.
        if (Guild.IsRaid)
        {
            if (!Settings.GuildFightsRaid)
            {
                return Properties.Resources.GuildFightErrorRaidForbidden;
            }
        }
        else if (!Settings.GuildFightsAttack)
        {
            return Properties.Resources.GuildFightErrorAttackForbidden;
        }
        // A target ID is required for raids as well.
        var ID = Guild.AttackedGuildID;
        if (ID <= 0)
        {
            return string.Format(Properties.Resources.GuildFightErrorUnknownGuildID, ID);
        }

        switch (RefAccount.AttackStatus)
        {
            // The account already counts as joined when its state is Fight or Both.
            case GuildPlayer.AttackState.Both or GuildPlayer.AttackState.Fight:
                return Properties.Resources.GuildFightErrorAlreadyParticipating;
        }
        return null;
    }

    public string GetDefenseExcuse()
    {
        // Same order as the attack checks, except that a single setting covers every defense.
        if (Guild.NextDefense <= DateTime.Now)
        {
            return Properties.Resources.GuildFightErrorNotInFuture;
        }

        if (!Settings.GuildFightsDef)
        {
            return Properties.Resources.GuildFightErrorDefenseForbidden;
        }
        var ID = Guild.AttackingGuildID;

        if (ID <= 0)
        {
            return string.Format(Properties.Resources.GuildFightErrorUnknownGuildID, ID);
        }

        switch (RefAccount.AttackStatus)
        {
            case GuildPlayer.AttackState.Both or GuildPlayer.AttackState.Defense:
                return Properties.Resources.GuildFightErrorAlreadyParticipating;
        }
        return null;
    }

    public void DoHydraFights()
    {
        // Needs the setting, a guild with a pet, and at least one remaining battle.
        if (!Settings.GuildHydra || Guild == null || Guild.GuildPetID == 0 || RefAccount.GuildRemainingPetBattles <= 0)
        {
            return;
        }

        // The free battle is sent once its time has come, optionally only after the tavern quests
        // are done.
        if (RefAccount.GuildNextFreePetBattle < DateTime.Now && (!Settings.GuildHydraAfterQuests || IsAfterQuests()))
        {
            RefAccount.Send(new AttackHydraCommand());
        }

        //rush hydra battles
        if (Settings.GuildHydraRushBeforeMidnight)
        {
            // Time left until 23:55 on the server clock.
            var timeLeft = new TimeSpan(23, 55, 0) - RefAccount.Server.CurrentTime.TimeOfDay;
            int hours = timeLeft.Hours;
            // Example: server time 20:10 leaves 3:45, so hours is 3. If the next free battle is
            // more than 45 minutes away, hours drops to 2, and with 5 remaining battles 5 − 2 = 3
            // are rushed.
            if (DateTime.Now.AddMinutes(timeLeft.Minutes) < RefAccount.GuildNextFreePetBattle)
            {
                --hours;
            }
            // When hours is at least the remaining count, the loop does not run.
            for (int i = RefAccount.GuildRemainingPetBattles - hours; i > 0; --i)
            {
                RefAccount.Send(new AttackHydraCommand(rush: true));
            }
        }
    }

    internal bool IsAfterQuests()
    {
        // Until the tavern is finished, quests count as done only after 23:50 server time.
        if (!RefAccount.Taskers.Tavern.IsTavernFinished())
        {
            return RefAccount.Server.CurrentTime.TimeOfDay > new TimeSpan(23, 50, 0);
        }
        return true;
    }
}
