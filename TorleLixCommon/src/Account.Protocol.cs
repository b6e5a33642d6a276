/*
 * The connection of an account to its game server and the account's main loop.
 *
 * Every command is one HTTP GET to http(s)://<Settings.Address>/cmd.php with the query
 * sid=<session id, "0" before login>&req=<ICommand.CommandString()>, both escaped with
 * SFTools.escapechars; HTTPS follows Settings.HTTPS. The answer is parts "key:value" joined by
 * '&', or an "Error:<text>" part. Request turns each answer into a Response, applies the
 * character state parts it carries (keys and save-list offsets in Account.cs) and then lets the
 * Response build its fight results. Login sends "AccountLogin:<user>/<SHA-1 of the
 * password>/<login count>" and takes the session id from the "sessionid" part; logout sends
 * "AccountLogout:". A single-sign-on character sends the game-server session its sign-in account
 * hands out (SsoAccountSettings) in place of the hash.
 *
 * start creates and starts the account's timers and runs the loop on a task of its own: log in
 * when needed, then one pass over the taskers' entry points in a fixed order, then a wait of about
 * a minute. stop ends the loop, Pause holds loop and timers for a number of minutes.
 */
using TorleLix.Exceptions;

namespace TorleLix.Common;

public partial class Account
{
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(60) };

    /// <summary>
    /// Base wait between two passes of the loop; a random MinWaitTime..MaxWaitTime is added.
    /// </summary>
    private static readonly TimeSpan PassInterval = TimeSpan.FromMinutes(1);

    /// <summary>
    /// Wait before the next login attempt after a failed one.
    /// </summary>
    private static readonly TimeSpan LoginRetryInterval = TimeSpan.FromMinutes(5);

    /// <summary>
    /// One request at a time per account, so that the answers are applied in order; the lock is
    /// re-entrant, as some answers (fight results) send a look-up of their own.
    /// </summary>
    private readonly object _sendLock = new();
    private readonly object _lifecycleLock = new();
    private readonly object _loginLock = new();

    private CancellationTokenSource? _loopCancel;
    private Task? _loopTask;
    private DateTime _pausedUntil = DateTime.MinValue;
    private Response? _loginResponse;

    private bool _isLoggedIn;
    public bool IsLoggedIn { get => _isLoggedIn; private set => Set(ref _isLoggedIn, value); }

    private bool _isStarted;
    public bool IsStarted { get => _isStarted; private set => Set(ref _isStarted, value); }

    /// <summary>
    /// Logged in and the character's data has been read.
    /// </summary>
    public bool IsLoaded => IsLoggedIn && Initialised;

    /// <summary>
    /// Started, logged in and not paused; background work checks it again after long waits.
    /// </summary>
    public bool IsActive => IsStarted && IsLoggedIn && DateTime.Now >= _pausedUntil;

    #region Sending

    /// <summary>
    /// Sends one command in the current session and returns the server's answer, whose state
    /// parts have been applied. A connection failure comes back as an error answer.
    /// </summary>
    /// <exception cref="NotLoggedInException">No session, or the server no longer accepts it.</exception>
    public Response Send(ICommand command)
    {
        if (!IsLoggedIn)
        {
            throw new NotLoggedInException($"{Identifier} is not logged in ({command.CommandName()})");
        }

        var response = Request(command, Settings.SID);
        if (response.IsError && response.ErrorType == ResponseType.ERR_SESSION_EXPIRED)
        {
            Log.writeLog("The server no longer accepts the session", LogWeight.Warn, LogSource.Account);
            IsLoggedIn = false;
            throw new NotLoggedInException($"{Identifier}: session expired ({command.CommandName()})");
        }

        return response;
    }

    /// <summary>
    /// Sends a command that has no command class of its own (attribute points, guild donations,
    /// cancelling an action).
    /// </summary>
    internal Response SendRaw(string name, string args) => Send(new RawCommand(name, args));

    private Response Request(ICommand command, string sessionId)
    {
        lock (_sendLock)
        {
            Log.writeLog("-> " + command.CommandName(), LogWeight.Debug, LogSource.RequestResponse);
            string body;
            try
            {
                var url = $"{(Settings.HTTPS ? "https" : "http")}://{Settings.Address.TrimEnd('/')}/cmd.php" +
                          $"?sid={SFTools.escapechars(sessionId ?? "")}&req={SFTools.escapechars(command.CommandString())}";
                using var request = new HttpRequestMessage(System.Net.Http.HttpMethod.Get, url);
                using var answer = Http.Send(request);
                answer.EnsureSuccessStatusCode();
                using var reader = new StreamReader(answer.Content.ReadAsStream());
                body = reader.ReadToEnd();
            }
            catch (Exception ex)
            {
                Log.writeLog($"Request {command.CommandName()} failed: {ex.Message}", LogWeight.Error, LogSource.RequestResponse, ex, true);
                body = "Error:" + ex.Message.Replace('&', ' ');
            }

            Response response;
            try
            {
                response = new Response(this, command, body);
            }
            catch (Exception ex)
            {
                Log.writeLog($"Could not read the answer to {command.CommandName()}", LogWeight.Error, LogSource.RequestResponse, ex, false);
                return new Response(this, command, "Error:unreadable answer");
            }

            if (response.IsError)
            {
                Log.writeLog($"<- {command.CommandName()}: {response.ErrorString}", LogWeight.Debug, LogSource.RequestResponse);
            }

            ApplyState(response);
            try
            {
                response.BuildResults();
            }
            catch (Exception ex) when (ex is not NotLoggedInException)
            {
                Log.writeLog($"Could not read the fight of {command.CommandName()}", LogWeight.Error, LogSource.RequestResponse, ex, false);
            }

            return response;
        }
    }

    /// <summary>
    /// A command given by name and arguments.
    /// </summary>
    private sealed class RawCommand(string name, string args) : ICommand
    {
        public string CommandName() => name;

        public string CommandArgs() => args;
    }

    #endregion

    #region Session

    /// <summary>
    /// Logs in and reads the whole character state from the answer. When already logged in, the
    /// earlier login answer is returned unless force asks for a new session.
    /// </summary>
    public (bool, Response) login(bool force = false)
    {
        lock (_loginLock)
        {
            if (IsLoggedIn && !force && _loginResponse != null)
            {
                return (true, _loginResponse);
            }

            IsLoggedIn = false;
            var password = Settings.LoginSsoEnabled ? TorleLix.Control.Settings.SsoAccountSettings.CharacterSession(this)
                : Settings.PasswordEncrypted ? Settings.Password : SFTools.GetSHA1(Settings.Password);
            if (password == null)
            {
                return (false, new Response(this, new RawCommand("AccountLogin", ""), "Error:SSO_LOGIN_FAILED"));
            }

            var response = Request(new RawCommand("AccountLogin", $"{Settings.User.GetSFEncString()}/{password}/{Settings.LoginCount}"), "0");
            if (response.IsError || !response.TryGetPart("sessionid", out var sessionId) || string.IsNullOrEmpty(sessionId))
            {
                Log.writeLog("Login failed: " + (response.IsError ? response.ErrorString : "no session"), LogWeight.Error, LogSource.Account);
                return (false, response);
            }

            Settings.LoginCount++;
            _loginResponse = response;
            IsLoggedIn = true;
            Log.writeLog($"Logged in as {Name}: level {Level}, {Gold.Pretty()} gold, {Mushrooms} mushrooms, bag {Bag}", LogWeight.Info, LogSource.Account);
            return (true, response);
        }
    }

    /// <summary>
    /// Stops the account if it runs, then ends the session.
    /// </summary>
    public void logout()
    {
        stop(true);
        lock (_loginLock)
        {
            if (IsLoggedIn)
            {
                Request(new RawCommand("AccountLogout", ""), Settings.SID);
                Log.writeLog("Logged out", LogWeight.Info, LogSource.Account);
            }

            IsLoggedIn = false;
            _loginResponse = null;
            Settings.SID = "";
        }
    }

    /// <summary>
    /// Refreshes the character state from the server.
    /// </summary>
    public void update()
    {
        Send(new PollCommand());
    }

    /// <summary>
    /// Ends the running quest, city guard shift or expedition.
    /// </summary>
    public void cancelCurrentAction()
    {
        var command = CurrentAction switch
        {
            ActionType.Work => "PlayerWorkCancel",
            ActionType.Quest => "PlayerAdventureCancel",
            ActionType.Expedition => "ExpeditionCancel",
            _ => null
        };
        if (command == null)
        {
            return;
        }

        var response = SendRaw(command, "");
        if (response.IsError)
        {
            Log.writeLog($"Could not cancel {CurrentAction}: {response.ErrorString}", LogWeight.Warn, LogSource.Account);
        }
        else
        {
            Log.writeLog($"Cancelled {CurrentAction}", LogWeight.Info, LogSource.Account);
        }
    }

    #endregion

    #region Lifecycle

    /// <summary>
    /// Creates the timers and starts the loop; returns at once. IsLoaded turns true
    /// once the loop has logged in and read the character.
    /// </summary>
    public void start(CancellationToken token)
    {
        CancellationTokenSource cancel;
        lock (_lifecycleLock)
        {
            if (IsStarted)
            {
                return;
            }

            IsStarted = true;
            _pausedUntil = DateTime.MinValue;
            cancel = CancellationTokenSource.CreateLinkedTokenSource(token);
            _loopCancel = cancel;
        }

        Log.writeLog("Starting", LogWeight.Info, LogSource.Account);
        AccountTimers ??= new AccountTimers(this);
        // The gathering timers are started by their taskers' checks in the passes, once logged in.
        // The raid timer runs only while a raid lies ahead, as the raid settings keep it.
        if (Settings.StartGuildRaid && DateTime.Now <= Settings.StartGuildRaidDateTime.AddMinutes(4))
        {
            AccountTimers.StartTimer(AccountTimers.GuildRaidTimer, false, (Settings.StartGuildRaidDateTime - DateTime.Now).TotalMilliseconds);
        }

        _loopTask = Task.Run(() => RunLoop(cancel));
    }

    /// <summary>
    /// Ends the loop and stops the timers; without force it waits for the running pass to end.
    /// Pending money-saver purchases are dropped.
    /// </summary>
    public void stop(bool force = false)
    {
        Task? loop;
        lock (_lifecycleLock)
        {
            if (!IsStarted)
            {
                return;
            }

            IsStarted = false;
            _loopCancel?.Cancel();
            _loopCancel = null;
            loop = _loopTask;
            _loopTask = null;
        }

        AccountTimers?.StopAll();
        Taskers?.MoneySaver.Reset();
        if (!force && loop != null && Task.CurrentId != loop.Id)
        {
            try
            {
                loop.Wait(TimeSpan.FromSeconds(30));
            }
            catch (AggregateException)
            {
                // The loop logs its own errors.
            }
        }

        Log.writeLog("Stopped", LogWeight.Info, LogSource.Account);
    }

    /// <summary>
    /// Holds the loop and the timers for the given minutes.
    /// </summary>
    public void Pause(int minutes)
    {
        _pausedUntil = DateTime.Now.AddMinutes(minutes);
        AccountTimers?.PauseTimers(_pausedUntil);
        Log.writeLog($"Paused until {_pausedUntil:HH:mm}", LogWeight.Info, LogSource.Account);
    }

    private async Task RunLoop(CancellationTokenSource cancel)
    {
        var token = cancel.Token;
        try
        {
            while (!token.IsCancellationRequested)
            {
                var wait = PassInterval;
                try
                {
                    wait += TimeSpan.FromMilliseconds(Random.Shared.Next(
                        Math.Max(0, Math.Min(GlobalSettings.Settings.MinWaitTime, GlobalSettings.Settings.MaxWaitTime)),
                        Math.Max(1, Math.Max(GlobalSettings.Settings.MinWaitTime, GlobalSettings.Settings.MaxWaitTime))));
                    if (DateTime.Now < _pausedUntil)
                    {
                        wait = _pausedUntil - DateTime.Now;
                    }
                    else if (!IsLoggedIn && !login().Item1)
                    {
                        wait = LoginRetryInterval;
                    }
                    else
                    {
                        await RunPass(token);
                    }
                }
                catch (NotLoggedInException)
                {
                    // The next round logs in again.
                    wait = TimeSpan.FromSeconds(5);
                }
                catch (Exception ex) when (ex is not OperationCanceledException)
                {
                    Log.writeLog("Error in the account loop", LogWeight.Error, LogSource.Core, ex, false);
                }

                await Task.Delay(wait, token);
            }
        }
        catch (OperationCanceledException)
        {
            // Stopped.
        }
        finally
        {
            // A loop ended through the caller's token leaves the account stopped as well.
            bool endedFromOutside;
            lock (_lifecycleLock)
            {
                endedFromOutside = _loopCancel == cancel;
                if (endedFromOutside)
                {
                    IsStarted = false;
                    _loopCancel = null;
                    _loopTask = null;
                }
            }

            if (endedFromOutside)
            {
                AccountTimers?.StopAll();
                Log.writeLog("Stopped", LogWeight.Info, LogSource.Account);
            }

            cancel.Dispose();
        }
    }

    /// <summary>
    /// One pass over the taskers' entry points. Each step checks its own settings; a failing
    /// step is logged and the pass goes on, but a lost session ends the pass.
    /// </summary>
    private async Task RunPass(CancellationToken token)
    {
        void Step(string name, Action action)
        {
            if (token.IsCancellationRequested || !IsActive)
            {
                return;
            }

            try
            {
                action();
            }
            catch (NotLoggedInException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Log.writeLog($"Error in {name}", LogWeight.Error, LogSource.Core, ex, false);
            }
        }

        Step("update", update);
        Step("money saver", Taskers.MoneySaver.SpendMoney);
        Step("pet features", () =>
        {
            PetTasker.UsePetFeature(UnlockableFeatures, c => Send(c), (m, w, s) => Log.writeLog(m, w, s));
            UnlockableFeatures.RemoveAll(f => f.Type is UnlockableFeatureType.PetNest or UnlockableFeatureType.Pet);
        });
        Step("mount", Taskers.Mount.doMount);
        Step("gems", Taskers.Item.DoInsertGems);
        Step("equipping", () => Taskers.Item.DoEquipping());
        Step("buying items", () => Taskers.Item.DoBuy());
        Step("enchanting", Taskers.Item.DoEnchanting);
        Step("buying potions", Taskers.Bottle.doBuyUsefulBottles);
        if (Settings.OpenRewardMail) Step("reward mails", Mailbox.claimRewards);
        if (Settings.BuyScrapbook) Step("scrapbook", CharmStore.BuyScrapbook);
        if (Settings.BuyHourGlass) Step("hourglasses", CharmStore.BuyGlass);
        if (Settings.PetsUseEggs) Step("eggs", CharmStore.BuyEgg);
        Step("using potions", () => Taskers.Bottle.DoUseBottles());
        Step("dismantling", Taskers.Blacksmith.DoDismantling);
        Step("tavern", Taskers.Tavern.DoTavern);
        Step("city guard", Taskers.Cityguard.doCityguard);
        Step("dungeons", Taskers.Dungeon.DoDungeons);
        Step("arena", Taskers.Arena.startArenaThread);
        Step("pet arena", Taskers.Pet.startPetArenaThread);
        Step("guild fights", Taskers.Guild.StartGuildFightsTask);
        Step("guild attack", Taskers.Guild.DoGuildAttack);
        Step("hydra", Taskers.Guild.DoHydraFights);
        // The fortress opens at level 25.
        if (Level >= 25)
        {
            Step("fortress fights", Taskers.Fortress.StartFortressFightTask);
            Step("fortress gathering", Taskers.Fortress.CheckTimerStatusForResourceGathering);
            Step("fortress buildings", Taskers.Fortress.doBuildingUpgrade);
            Step("fortress training", Taskers.Fortress.doUnitTraining);
            Step("fortress units", Taskers.Fortress.doUnitUpgrade);
            Step("gem search", Taskers.Fortress.doGemSearch);
        }

        Step("underworld gathering", Taskers.Underworld.CheckTimerStatusForResourceGathering);

        Step("idle game", Taskers.IdleGame.doIdleGame);
        if (!token.IsCancellationRequested && IsActive)
        {
            try
            {
                await Taskers.DiceGame.doDiceGame();
            }
            catch (NotLoggedInException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Log.writeLog("Error in dice game", LogWeight.Error, LogSource.Core, ex, false);
            }
        }

        Step("feeding pets", () =>
        {
            if (PetCollection is { } pets)
            {
                Taskers.Pet.DoFeedPets(pets);
            }
        });
    }

    #endregion

    #region Answers

    /// <summary>
    /// Applies the character state parts of an answer (keys and formats in Account.cs). Each part
    /// is applied on its own, so one bad part does not keep the others out.
    /// </summary>
    private void ApplyState(Response response)
    {
        void Part(string key, Action<string> apply)
        {
            if (!response.TryGetPart(key, out var value))
            {
                return;
            }

            try
            {
                apply(value);
            }
            catch (Exception ex)
            {
                Log.writeLog($"Could not read the part {key}", LogWeight.Error, LogSource.RequestResponse, ex, false);
            }
        }

        Part("sessionid", v =>
        {
            if (v.Length > 0) Settings.SID = v;
        });
        Part("servertime", v => Server?.SetServerTime(SFTools.ConvertToInt64(v)));
        Part("ownplayersave", v => ApplySave(SFTools.MakeList(v)));
        if (response.HasPart("ownplayersave"))
        {
            Guild = Guild.OfAccount(this);
        }

        Part("owngroupsave", v => Guild?.UpdateGroup(v));
        Part("owngroupmembers", v => Guild?.UpdateMembers(v));
        Part("owngroupchat", v => Guild?.UpdateChat(v));
        Part("tavern", Tavern.UpdateTavern);
        Part("quests", Tavern.UpdateQuests);
        Part("expeditions", Tavern.UpdateExpeditions);
        Part("expedition", Tavern.UpdateExpedition);
        Part("underworld", Underworld.Update);
        Part("idlegame", IdleGameBuildings.Update);
        Part("backpack", v => Bag.Update(v));
        Part("charmstore", v => CharmStore.UpdateShopData(SFTools.MakeList(v)));
        Part("weaponstore", v => WeaponStore.UpdateShopData(SFTools.MakeList(v)));
        Part("fortressprice", Fortress.UpdateBuildingPrices);
        Part("unitprice", Fortress.UpdateUnitPrice);
        Part("unitupgradeprice", Fortress.UpdateUnitUpgradePrice);
        Part("unitlevel", Fortress.UpdateUnitLevels);
        Part("groupbonusprice", Fortress.UpdateGroupBonusPrices);
        Part("ownpets", v => (PetCollection ??= new PetCollection(this)).updateOwnPets(v));
        Part("petstats", v => PetCollection?.updatePetStats(v));
        Part("fruits", v =>
        {
            if (PetCollection == null) return;
            var counts = SFTools.MakeIntList(v);
            PetCollection.Fruits = Enumerable.Range(0, Math.Min(5, counts.Count)).ToDictionary(i => (PetClass)(i + 1), i => counts[i]);
        });
        Part("messagelist", Mailbox.updateMessageList);
        Part("combatloglist", Mailbox.updateCombatLog);
        Part("pendingrewards", Mailbox.updateRewardMails);
        Part("dicestatus", DiceGame.update);
        Part("dungeonprogresslight", v => DungeonCollection.updateDungeonProgress(v, DungeonSideType.Light));
        Part("dungeonprogressshadow", v => DungeonCollection.updateDungeonProgress(v, DungeonSideType.Shadow));
        Part("smith", v => Blacksmith?.update(v));
        Part("scrapbook", Album.updateScrapbook);
        Part("unlockfeature", v =>
        {
            var values = SFTools.MakeIntList(v, true);
            UnlockableFeatures = Enumerable.Range(0, values.Count / 2)
                .Select(i => new UnlockableFeature((UnlockableFeatureType)values[2 * i], values[2 * i + 1])).ToList();
        });
        Part("companions", v => ApplyCompanions(SFTools.MakeList(v)));
        Part("manequin", v => Manequin = string.IsNullOrEmpty(v) ? null : ReadEquipment(SFTools.MakeList(v), 0));
    }

    private DateTime ServerTime(List<string> data, int offset, DateTime fallback)
    {
        if (data.Count <= offset)
        {
            return fallback;
        }

        var value = SFTools.ConvertToInt64(data[offset]);
        return value <= 0 ? DateTime.MinValue : Server.GetLocalTime(value);
    }

    /// <summary>
    /// Reads the own save list (offsets in Account.cs).
    /// </summary>
    private void ApplySave(List<string> data)
    {
        updatePlayer(data);
        Experience = SaveValue(data, SaveExperience, Experience);
        Honor = SaveValue(data, SaveHonor, Honor);
        Gold = SaveValue(data, SaveSilver, (long)Math.Round(Gold * 100)) / 100.0;
        Mushrooms = (int)SaveValue(data, SaveMushrooms, Mushrooms);
        QuickSandGlassAmount = (int)SaveValue(data, SaveHourglasses, QuickSandGlassAmount);
        ALU = SaveValue(data, SaveThirst, (long)(ALU * 60)) / 60.0;
        UsedBeer = (int)SaveValue(data, SaveBeerDrunk, UsedBeer);
        ArenaXP = (int)SaveValue(data, SaveArenaFights, ArenaXP);
        CurrentAction = (ActionType)SaveValue(data, SaveAction, (long)CurrentAction);
        BusyUntil = ServerTime(data, SaveBusyUntil, BusyUntil);
        AttackStatus = (GuildPlayer.AttackState)SaveValue(data, SaveGuildSignUp, (long)AttackStatus);
        JoinedGuild = ServerTime(data, SaveGuildJoined, JoinedGuild);
        PortalFought = SaveValue(data, SavePortalFought, PortalFought ? 1 : 0) == 1;
        GuildRemainingPetBattles = (int)SaveValue(data, SaveHydraFightsLeft, GuildRemainingPetBattles);
        GuildNextFreePetBattle = ServerTime(data, SaveHydraNextFree, GuildNextFreePetBattle);
        if (data.Count > SaveMount)
        {
            var mount = (int)SaveValue(data, SaveMount, 0);
            Mount = Enum.IsDefined(typeof(Mount), mount) ? (Mount)mount : null;
        }

        MountEnd = ServerTime(data, SaveMountEnd, MountEnd);
        DungeonTimer = ServerTime(data, SaveDungeonTimer, DungeonTimer);
        Event = (Event)SaveValue(data, SaveEvent, (long)Event);
        SubEvent = (SubEvent)SaveValue(data, SaveSubEvent, (long)SubEvent);
        if (data.Count > SaveArenaNextFree)
        {
            Taskers?.Arena.setGameTimer(ServerTime(data, SaveArenaNextFree, DateTime.MinValue));
        }

        if (data.Count >= SaveArenaEnemies + 3)
        {
            NextBattleEnemies = Enumerable.Range(SaveArenaEnemies, 3).Select(i => SFTools.ConvertToInt64(data[i])).ToArray();
        }

        if (data.Count > SaveDiceNextFree)
        {
            DiceGame.GamesLeft = (int)SaveValue(data, SaveDiceGamesLeft, DiceGame.GamesLeft);
            DiceGame.NextFreeGame = ServerTime(data, SaveDiceNextFree, DiceGame.NextFreeGame);
        }

        if (data.Count >= SaveAttributePrices + 5)
        {
            for (var i = 0; i < AttributeOrder.Length; i++)
            {
                _attributePrices[AttributeOrder[i]] = SFTools.ConvertToInt64(data[SaveAttributePrices + i]);
            }
        }

        _guildTreasureLevel = (int)SaveValue(data, SaveGuildTreasure, _guildTreasureLevel);
        _guildInstructorLevel = (int)SaveValue(data, SaveGuildInstructor, _guildInstructorLevel);
        _guildTreasurePrice = SaveValue(data, SaveGuildTreasurePrice, _guildTreasurePrice);
        _guildInstructorPrice = SaveValue(data, SaveGuildInstructorPrice, _guildInstructorPrice);
        if (data.Count >= SaveFortressSaved + 3)
        {
            foreach (var (type, item) in Fortress.Resources)
            {
                item.Saved = SFTools.ConvertToInt64(data[SaveFortressSaved + FortressItem.getIntFromEnum(type) - 1]);
            }
        }

        if (data.Count > SaveAlbum)
        {
            Album.update(SaveValue(data, SaveAlbum, 0) == 1);
        }

        Initialised = Initialised || data.Count > SaveWitchItemType;

        // The objects below may fail on their own (remote dungeon data, a short fortress block);
        // the values above stay read.
        void Apply(string what, Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Log.writeLog($"Could not read the {what} of the save list", LogWeight.Error, LogSource.RequestResponse, ex, false);
            }
        }

        if (data.Count > SavePortalDay)
        {
            var tower = (int)SaveValue(data, SaveTowerProgress, -1);
            var portal = (int)SaveValue(data, SavePortalProgress, -1);
            Apply("dungeons", () => DungeonCollection.updateDungeonProgress(new Dictionary<DungeonType, DungeonData>
            {
                [DungeonType.Tower] = new() { Unlocked = tower != -1, Progress = tower + 1 },
                [DungeonType.Portal] = new() { Unlocked = portal != -1, Progress = portal + 1 },
            }, (int)SaveValue(data, SavePortalDay, -1)));
        }

        if (data.Count > SaveWitchItemType)
        {
            Server?.Witch.update(SaveValue(data, SaveWitchItemType, 0));
        }

        if (data.Count > SaveFortressGroupBonus)
        {
            Apply("fortress", () => Fortress.update(data));
        }
    }

    /// <summary>
    /// The three tower companions: warrior, mage, scout, each level, base min damage, base max
    /// damage and 10 item records.
    /// </summary>
    private void ApplyCompanions(List<string> data)
    {
        const int blockLength = 3 + EquipmentSlots * Item.PARSE_LEN;
        if (data.Count < 3 * blockLength)
        {
            return;
        }

        Companion Read(Companion? companion, ClassType type, int offset)
        {
            companion ??= new Companion(this, type);
            companion.Level = (int)SFTools.ConvertToInt64(data[offset]);
            companion.MinDamageBase = (int)SFTools.ConvertToInt64(data[offset + 1]);
            companion.MaxDamageBase = (int)SFTools.ConvertToInt64(data[offset + 2]);
            companion.Equipment = ReadEquipment(data, offset + 3);
            return companion;
        }

        CompanionWarrior = Read(CompanionWarrior, ClassType.Warrior, 0);
        CompanionMage = Read(CompanionMage, ClassType.Mage, blockLength);
        CompanionScout = Read(CompanionScout, ClassType.Scout, 2 * blockLength);
    }

    #endregion
}
