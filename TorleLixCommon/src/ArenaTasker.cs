/*
 * Runs arena fights in the background, one at a time. startArenaThread checks the stop conditions
 * and starts DoArena only when no earlier run is pending. DoArena waits until the next free fight
 * time plus a random offset, but never less than 10.5 minutes after the last attempt. It then
 * picks an opponent: from favourites, from collection-book advice, or from the offered enemies,
 * either at random or by highest simulated win chance. After the attack, favourites may be removed
 * from the settings, and lastArenaTry and NextFree hold the timing state shared between runs.
 */
using TorleLix.Properties;
using TorleLix.Updater;

namespace TorleLix.Common;

public class ArenaTasker(Account a) : Tasker(a)
{
    /// <summary>
    /// Starts as a completed task so the first call to startArenaThread can run.
    /// </summary>
    private System.Threading.Tasks.Task ArenaTask = System.Threading.Tasks.Task.CompletedTask;
    /// <summary>
    /// Time of the last attempt that the game did not reject as too soon; it stays at its default
    /// until the first such attempt.
    /// </summary>
    private System.DateTime             lastArenaTry;
    /// <summary>
    /// Counter for favourites taken in order; it only grows and is reduced modulo the list length
    /// when used.
    /// </summary>
    private int                         indexFavOpponent;

    protected override LogSource LogSource => LogSource.Arena;

    private System.DateTime nextFree;

    public System.DateTime NextFree
    {
        get => nextFree;

        private set
        {
            // Raises the change notice only when the value actually changes.
            if (nextFree == value)
            {
                return;
            }

            nextFree = value;
            RefAccount.NotifyPropertyChanged("ArenaGameTimer");
        }
    }

    public void startArenaThread()
    {
        // ArenaXP at 10 or more counts as ten fights done; with city-guard stopping on, no fight
        // starts while the current action is work.
        if (!RefAccount.IsActive || (Settings.ArenaStopAfter10Fights && RefAccount.ArenaXP >= 10) ||
            (Settings.ArenaStopFightsOnCityGuard && RefAccount.CurrentAction == ActionType.Work))
        {
            return;
        }

        // Only one run can be pending, so calls made while DoArena is still waiting or fighting do
        // nothing.
        if (ArenaTask?.IsCompleted == false)
        {
            return;
        }

        ArenaTask = System.Threading.Tasks.Task.Run(DoArena);
    }

    private async System.Threading.Tasks.Task DoArena()
    {
        ArenaMode arenaMode = Settings.ArenaMode;
        switch (arenaMode)
        {
            case ArenaMode.Off:
                // Waiting keeps the task busy, so repeated start calls while the mode is off are
                // ignored for five minutes.
                await System.Threading.Tasks.Task.Delay(System.TimeSpan.FromMinutes(5));
                return;
            default: // The other options always do an arena, so fall-trough is intended.
                break;
        }

        // Both wait times are reduced by 10 and scaled by 60. Example: settings of 11 and 20 give
        // 60 and 600 seconds, and the offset is 60 to 599 seconds after NextFree; a min above the
        // max makes Random.Next throw.
        int arenaMinSeconds = Math.Max(1, GlobalSettings.Settings.ArenaMinWaitTime - 10) * 60;
        int arenaMaxSeconds = Math.Max(1, GlobalSettings.Settings.ArenaMaxWaitTime - 10) * 60;
        int randomSeconds = System.Random.Shared.Next(arenaMinSeconds, arenaMaxSeconds);
        // Must be slighth offset by 10 minutes from the original suggested game time
        System.DateTime potentialGameTime = NextFree.AddSeconds(randomSeconds);

        // Ensure we're not going to trigger too early
        System.DateTime potentialTooSoonBlocker = lastArenaTry.AddMinutes(10.5);

        // Waits for whichever is later: the randomized game time, or 10.5 minutes after the last
        // attempt.
        System.TimeSpan waitingTime = (potentialTooSoonBlocker > potentialGameTime ? potentialTooSoonBlocker : potentialGameTime) - System.DateTime.Now;
        if (waitingTime > System.TimeSpan.Zero)
        {
            await System.Threading.Tasks.Task.Delay(waitingTime);
            if (!RefAccount.IsActive)
            {
                return;
            }
        }

        // first try to attack the favored opponent, otherwise search for a new one
        Player? opponent = null;
        // The mode read at the start is used for the whole run, even if the settings change during
        // the wait.
        if (arenaMode == ArenaMode.Favorized)
        {
            opponent = getFavorizedPlayer(false);
        }
        else if (arenaMode == ArenaMode.FavorizedRows)
        {
            opponent = getFavorizedPlayer(true);
        }
        else if (arenaMode == ArenaMode.Scrapbook)
        {
            opponent = getBestForScrapbook();
        }

        if (opponent == null)
        {
            // Empty favourites switch the stored mode for later runs, while this run goes on to
            // search the arena.
            if (arenaMode is ArenaMode.Favorized or ArenaMode.FavorizedRows)
            {
                Settings.ArenaMode =
                    Settings.ArenaDisableArenaWhenFavoritesEmpty ? ArenaMode.Off : ArenaMode.Search;
            }

            RefAccount.Send(new OpenArenaScreenCommnd());
            // Skips empty slots and drops lookups that return no player.
            List<OtherPlayer?> players = RefAccount.NextBattleEnemies.Where(id => id != 0)
                    .Select(id => RefAccount.Send(new CharacterCommand(id.ToString()))?.OtherPlayer)
                    .Where(a => a != null)
                    .ToList()
                ;

            List<Player> matchedPlayers;
            if (RefAccount.Settings.ArenaSimulateFight)
            {
                // With simulation on, the choice goes to the best simulated chance instead of a
                // random pick.
                matchedPlayers = players.OfType<Player>().Where(a => (a != null) && isFightAllowed(a)).ToList();
                opponent = getProposedArenaFighterSimulated(Log, RefAccount, matchedPlayers);
            }
            else
            {
                matchedPlayers = players.OfType<Player>().Where(isFightAllowed).ToList();
                if (matchedPlayers.Count > 0)
                {
                    opponent = matchedPlayers[System.Random.Shared.Next(matchedPlayers.Count)];
                }
            }


            if (opponent == null)
            {
                // Finding no opponent still keeps the task busy for five minutes before a new run
                // can start.
                await System.Threading.Tasks.Task.Delay(System.TimeSpan.FromMinutes(5));
                return;
            }
        }

        Response r = attack(opponent);

        // Reads the stored mode, not the local one, so favourites are removed only if the mode has
        // not just been switched away.
        if (Settings.ArenaMode is ArenaMode.Favorized or ArenaMode.FavorizedRows)
        {
            // Removes the opponent when deletion is on and the attack did not fail, requiring a
            // win only if after-win deletion is set; an opponent who cannot be found is removed in
            // every case.
            if ((Settings.ArenaDeleteFavOpponents && !r.IsError
                    && (!Settings.ArenaDeleteSuggestedOnlyAfterWin
                        || r.hasResponse<ArenaResponse>() && r.getResponse<ArenaResponse>().Reward.Won))
                || r.ErrorType == ResponseType.ERR_LOGIN_FAILED_OR_PLAYERNOTFOUND)
            {
                Settings.ArenaFavoriteChars = Settings.ArenaFavoriteChars
                    .Where(name => name != opponent.Name).ToArray();
            }
        }
    }

    /// <summary>
    /// Rejects players on the ignore list, players in the account's own guild or in an ignored
    /// guild, and classes flagged as ignored.
    /// </summary>
    private bool isFightAllowed(Player p)
    {
        if (Settings.ArenaIgnoreChars.Contains(p.Name))
        {
            return false;
        }

        // The guild checks run only for players who have a guild, so guildless players are never
        // matched against an empty own guild name.
        if (p.GuildName != "")
        {
            if (p.GuildName == RefAccount.GuildName)
            {
                return false;
            }
            if (Settings.ArenaIgnoreGuilds.Any(g => p.GuildName == g))
            {
                return false;
            }
        }

        // Classes without an exclude mapping are always allowed.
        ExcludeClass? pClass = p.Class.AsExludeClass();
        if (pClass.HasValue)
        {
            return !Settings.ArenaIgnore.HasFlag(pClass.Value);
        }

        return true;
    }

    public void setGameTimer(System.DateTime newTime)
    {
        NextFree = newTime;
    }

    public Response attack(Player foe)
    {
        Response r = RefAccount.Send(new AttackCommand(foe.Name));
        // A too-soon answer leaves lastArenaTry unchanged, so the next run's 10.5-minute guard is
        // still measured from the last accepted attempt.
        if (r.ErrorType != ResponseType.ERR_TOO_SOON)
        {
            lastArenaTry = System.DateTime.Now;
            if (r.ErrorType == ResponseType.ERR_LOGIN_FAILED_OR_PLAYERNOTFOUND)
            {
                Log.writeLog(string.Format(Resources.GegnerNichtGefunden, foe.Name), LogWeight.Warn, LogSource.Arena);
            }
            return r;

        }
        return r;
    }

    private Player? getFavorizedPlayer(bool inOrder)
    {
        string[] names = Settings.ArenaFavoriteChars;

        // An empty list, or a list whose first name is empty, gives no favourite.
        if (names.Length == 0 || String.IsNullOrEmpty(names[0]))
        {
            return null;
        }

        // In-order mode cycles through the names. Example: with three names, successive calls pick
        // 0, 1, 2, 0; otherwise a random index is used.
        int index = inOrder ? indexFavOpponent++ % names.Length : System.Random.Shared.Next(names.Length);
        // Only the name is filled in, which is all that attack uses.
        return new Player(RefAccount.Server)
        {
            Name = names[index]
        };
    }

    private Player? getBestForScrapbook()
    {
        if (!RefAccount.Album.Exists)
        {
            return null;
        }

        RefAccount.Send(new PollScrapbookCommand());
        string? scrapbook = RefAccount.Album?.rawScrapbook;
        if (scrapbook is null)
        {
            return null;
        }

        string? server = RefAccount.Server.Url;
        if (server is null)
        {
            return null;
        }

        // The rating sent for advice is the sum of base and bonus values over the skill list.
        long rating = RefAccount.Skills.getSkillList(true).Select(a => a.Value.BaseValue + a.Value.BonusValue).Sum();
        List<ScrapBookAdvice> options = TorleLixUpdater.Instance.getScrapbookAdvice(server, scrapbook, rating);
        // Select is lazy and FirstOrDefault stops at the first success, so lookups are sent in
        // advice order only until one returns a player.
        Player? advice = options
            .Select(c => RefAccount.Send(new CharacterCommand(c.PlayerName))?.OtherPlayer).Where(a => a != null).OfType<Player>()
            .FirstOrDefault(a => a != null);
        if (advice != null)
        {
            ScrapBookAdvice option = options.FirstOrDefault(a => a.PlayerName == advice.Name);
            LogInfo($"Fighting {advice.Name} for {option.NewCount} new scrapbook items");
        }
        return advice;
    }

    private static Player? getProposedArenaFighterSimulated(ILogger logInstance, Account refAccount,
        List<Player> enemyList)
    {
        Dictionary<Player, double> winChances = new();
        foreach (Player player in enemyList)
        {
            try
            {
                // A strength of zero is taken as a player whose data did not load, and that player
                // gets no win chance.
                if (player.getStrength() > 0)
                {
                    // The simulator's result is scaled by 100 to compare it with MinArenaChance as
                    // a percentage; the account's skill bonus tuple is reused with its first item
                    // replaced by the opponent's potion bonus.
                    winChances.Add(player,
                        IFightSimulator.Instance.simulate(refAccount, player,
                            refAccount.getSkillBoni() with { Item1 = player.getPotionBonus() },
                            (DSkillJar.Empty, DSkillJar.Empty),
                            GlobalSettings.Settings.EnableNewSimulation
                                ? SimulationType.SmartAi
                                : SimulationType.OldWhileAi
                        ) * 100);
                }
                else
                {
                    logInstance.writeLog("Player not correctly loaded. FightSimulation was skipped",
                        LogWeight.Debug, LogSource.Arena);
                }
            }
            catch (System.NullReferenceException ex)
            {
                logInstance.writeLog(
                    "Further information for crash in arena simulate fight:" + Environment.NewLine +
                    "Oppon. Strength null? " + (player.getStrength() == 0) + Environment.NewLine +
                    "Chosen player: " + player.Name + ", " + player.Server + Environment.NewLine,
                    LogWeight.Error, LogSource.Arena, ex);
            }
        }

        // Favorized first: they alone are kept when one of them has a chance above the minimum.
        if (refAccount.Settings.ArenaFavoriteChars.Any(x => enemyList.Any(y => y.Name == x &&
                winChances.TryGetValue(y, out double chance) && chance > GlobalSettings.Settings.MinArenaChance)))
        {
            enemyList = enemyList.Where(p => refAccount.Settings.ArenaFavoriteChars.Contains(p.Name)).ToList();
        }

        // Attack the player with the highest win chance if it is more than min. arena winning chance
        Player? proposedPlayer = enemyList
            .Where(p => winChances.TryGetValue(p, out double chance) && chance > GlobalSettings.Settings.MinArenaChance)
            .OrderByDescending(p => winChances[p])
            .FirstOrDefault();

        // Returning null makes DoArena wait five minutes without fighting.
        if (proposedPlayer == null)
        {
            logInstance.writeLog(Resources.ArenaSkippedEnemyRound, LogWeight.Warn, LogSource.Arena);
        }

        return proposedPlayer;
    }
}
