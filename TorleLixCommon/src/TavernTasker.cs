/*
 * Runs one tavern step per call for the account. DoTavern checks whether the tavern may be
 * entered, then works out whether the account runs quests or expeditions; GetAdventureSetting may
 * ask the server to switch between them. For expeditions it moves the active run one stage forward
 * (encounter, reward, boss, wait, finish) or starts a new one chosen by PickExpedition. For quests
 * it buys beer up to a budget, deals with a full bag and lets startQuest pick and start a quest
 * and then skip its time. The hasFailedChanging and tavernLock fields carry state from one call to
 * the next.
 */
using System.Text;

namespace TorleLix.Common;

public class TavernTasker : CityTasker
{
    /// <summary>
    /// Set once a request to change the quest/expedition preference fails or has no effect. After
    /// that, GetAdventureSetting never tries again for the life of this tasker and simply uses the
    /// server's current setting.
    /// </summary>
    private bool hasFailedChanging = false;
    /// <summary>
    /// Earliest time the tavern may be entered again. It starts at construction time, so the first
    /// call is not blocked. handleFullBackpack moves it 10 minutes ahead, and
    /// IsAllowedToEnterTavern compares against it.
    /// </summary>
    private DateTime tavernLock = DateTime.Now;

    public TavernTasker(Account a) : base(a)
    {
    }
    /// <summary>
    /// Short path to the account's bag, which the quest and expedition paths check and sell from
    /// before starting anything.
    /// </summary>
    public Bag Bag => RefAccount.Bag;

    protected override LogSource LogSource => LogSource.Tavern;

    /// <summary>
    /// Entry point, called repeatedly. Each call does at most one action: one expedition stage,
    /// starting one expedition, or buying beer and starting one quest. It returns early whenever a
    /// precondition fails, so the next call tries again.
    /// </summary>
    public void DoTavern()
    {
        // Beer budget for the quest path, in minutes of ALU. It keeps the default of 20 unless
        // quests are loaded. The expedition path passes its own budget to checkBuyBeer and never
        // uses this value.
        double maxAlu = 20.0;

        if (!IsAllowedToEnterTavern())
            return;

        // The portal fight is also forced after 23:50 server time, so that it is not missed if
        // quests are still left near the end of the day.
        bool endOfDay = RefAccount.Server.CurrentTime.TimeOfDay > new TimeSpan(23, 50, 0);
        bool allDone = RefAccount.Taskers.Tavern.IsTavernFinished();

        // When PortalAfterQuests is set, the guild portal is fought only once quests are done or
        // the day is nearly over. The tavern step still goes on afterwards in the same call.
        if (Settings.PortalAfterQuests && (allDone || endOfDay))
        {
            FightGuildPortal();
        }

        // Null means the server reported no quest/expedition mode. Neither case below matches
        // then, and the call does nothing further.
        var desiredTavernSetting = GetAdventureSetting();

        switch (desiredTavernSetting)
        {
            case AdventureSetting.Expedition:

                // Tavern.update() runs before Expeditions is read, so the null check and the stage
                // dispatch below see the same data.
                Tavern.update();

                if (this.Tavern.Expeditions == null)
                {
                    RefAccount.Log.writeLog(TorleLix.Properties.Resources.Expeditions_is_null, LogWeight.Error, LogSource.RequestResponse);
                    return;
                }

                // With an active run, exactly one stage handler runs and then leaves the switch. A
                // new expedition is only picked when nothing is active.
                if (this.Tavern.Expeditions.Active != null)
                {
                    Expedition active = this.Tavern.Expeditions.Active;
                    ExpeditionStage currentStage = active.CurrentStage();

                    if (currentStage is ExpeditionEncounterStage ees)
                    {
                        PickExpeditionEncounter(active, ees);
                        break;
                    }

                    if (currentStage is ExpeditionRewardStage expeditionRewardStage)
                    {
                        PickExpeditionReward(expeditionRewardStage);
                        break;
                    }

                    // The boss is fought by sending encounter choice 1. When UseManequin is on,
                    // the bonus equipment is worn only for this one request and the battle
                    // equipment is put back straight after, even if the fight failed.
                    if (currentStage is ExpeditionBossStage)
                    {
                        Log.writeLog(TorleLix.Properties.Resources.Fighting_Expedition_Boss, LogWeight.Info, LogSource.Tavern);
                        if (RefAccount.Settings.UseManequin)
                            RefAccount.Taskers.Item.SwapToBonusEquipment();
                        Response expeditonBossBattleResponse = RefAccount.Send(new ExpeditionPickEncounterCommand(1));
                        if (RefAccount.Settings.UseManequin)
                            RefAccount.Taskers.Item.SwapToBattleEquipment();

                        if (expeditonBossBattleResponse.IsError)
                        {
                            RefAccount.Log.writeLog(TorleLix.Properties.Resources.Could_not_fight_expedition_boss + expeditonBossBattleResponse.ErrorString, LogWeight.Error, LogSource.RequestResponse);
                            RefAccount.NotifyPropertyChanged("Tavern");
                            return;
                        }

                        // The stage is read again after the fight. If the boss left a waiting
                        // stage, it is handled in the same call rather than on the next one.
                        ExpeditionWaitingStage? afterbossWait = this.Tavern.Expeditions?.Active?.CurrentStage() as ExpeditionWaitingStage;
                        if (afterbossWait != null)
                        {
                            HandleExpeditionWait(afterbossWait);
                        }

                        RefAccount.NotifyPropertyChanged("Tavern");
                        break;
                    }

                    if (currentStage is ExpeditionWaitingStage ews)
                    {
                        HandleExpeditionWait(ews);
                        break;
                    }

                    // A finished run is closed by sending choice 1 again. Only after that does a
                    // later call see no active expedition and start a new one.
                    if (currentStage is ExpeditionFinishedStage)
                    {
                        Response finishr = RefAccount.Send(new ExpeditionPickEncounterCommand(1));
                        if (finishr.IsError)
                        {
                            RefAccount.Log.writeLog(TorleLix.Properties.Resources.Could_not_finish_expedition + finishr.ErrorString, LogWeight.Error, LogSource.RequestResponse);
                            RefAccount.NotifyPropertyChanged("Tavern");
                            return;
                        }

                        break;
                    }

                    // Any other stage type is left alone, and no new expedition is started while
                    // it is active.
                    break;
                }

                // Reached only when no expedition is active.
                PickExpedition();


                break;
            case AdventureSetting.Quest:

                // The budget becomes the longest shown quest in minutes, since Duration is in
                // seconds. For example, quests of 300, 600 and 900 seconds give 900 / 60 = 15.0,
                // so beer is bought until ALU reaches 15. This reads the quests before the update
                // below.
                if (this.Tavern.Quest1 != null)
                    maxAlu = this.Tavern.Quests.OrderByDescending(qu => qu.Duration).First().Duration / 60.0;
                else if (RefAccount.ALU > 0)
                    Log.writeLog(String.Format(TorleLix.Properties.Resources.CouldNotLoadQuests, Tavern.CurrentALU), LogWeight.Warn, LogSource.Tavern);

                this.Tavern.update(); // neuladen falls auf weiße Aufträge gewechselt wurde

                // Stops early when no beer can be bought and not even the shortest quest fits. The
                // warning shows the current ALU and the shortest duration.
                if (!CanBuyBeer() && !CanStartQuest())
                {
                    Log.writeLog(String.Format(TorleLix.Properties.Resources.CouldNotStartQuests, this.Tavern.CurrentALU, ShortestQuestDuration()), LogWeight.Warn, LogSource.Tavern);
                    return;
                }

                logQuests();

                // Selling runs first. Only if the bag is still full afterwards does the full-bag
                // setting apply. With Ignore, the quest starts anyway with a full bag.
                if (Bag.IsFull)
                {
                    Bag.Sell();
                }
                if (Bag.IsFull && Settings.TavernInventoryFull != TavernItemFullHandling.Ignore)
                {
                    handleFullBackpack();
                    return;
                }
                
                // Beer is bought before the ALU check below, so a quest can start in the same call
                // as the purchase.
                checkBuyBeer(maxAlu);

                // ALU must cover at least the shortest quest. startQuest may still choose a longer
                // one.
                if (this.Tavern.CurrentALU >= ShortestQuestDuration())
                {
                    startQuest();
                }
                break;
        }
    }

    /// <summary>
    /// Picks one of the offered expeditions by the configured preference and its ALU cost. It buys
    /// beer to cover that cost, clears or handles a full bag, and sends the start command.
    /// </summary>
    private void PickExpedition()
    {
        if (!CanBuyBeer() && !CanStartQuest())
        {
            Log.writeLog(String.Format(TorleLix.Properties.Resources.Could_not_start_expedition, this.Tavern.CurrentALU, ShortestQuestDuration()), LogWeight.Warn, LogSource.Tavern);
            return;
        }

        // Covers both an empty list and a null Available list (Count is null through the ?.
        // operator).
        if (this.Tavern.Expeditions.Available?.Count == 0 || this.Tavern.Expeditions.Available?.Count == null)
        {
            Log.writeLog(TorleLix.Properties.Resources.No_expeditions_available, LogWeight.Warn, LogSource.Tavern);
            return;
        }

        logExpedition();
        int idx = 0;
        // Priority order of target types. A lower index means more wanted.
        List<ExpeditionThing> expeditionTypePriority = Settings.ExpeditionTypePriority.Select(a => a.ExpeditionThing).ToList();
        // Single pass that keeps idx as the best so far and compares each later entry with it.
        // Equal ALU costs, or the Type preference, are always decided by target priority.
        // Otherwise Short takes the smaller cost and Long the larger. Example with Short and costs
        // [600, 300, 300]: i=1 switches to idx 1 because 600 > 300, and i=2 ties, so target
        // priority decides.
        for (int i = 1; i < this.Tavern.Expeditions.Available.Count; i++)
        {
            AvailableExpedition a = this.Tavern.Expeditions.Available[idx];
            AvailableExpedition b = this.Tavern.Expeditions.Available[i];

            if (a.AluSec == b.AluSec || Settings.ExpeditionPreference == ExpeditionPreference.Type)
            {
                int typeIndexA = expeditionTypePriority.IndexOf(a.Target);
                int typeIndexB = expeditionTypePriority.IndexOf(b.Target);
                // IndexOf gives -1 for a target missing from the priority list. A candidate
                // replaces the current best only when it is listed and strictly earlier, or the
                // current best is not listed, so ties keep the earlier expedition.
                if (typeIndexB != -1 && (typeIndexB < typeIndexA || typeIndexA == -1))
                {
                    idx = i;
                }
            }
            else if (Settings.ExpeditionPreference == ExpeditionPreference.Short && a.AluSec > b.AluSec)
            {
                idx = i;
            }
            else if (Settings.ExpeditionPreference == ExpeditionPreference.Long && a.AluSec < b.AluSec)
            {
                idx = i;
            }
        }
        // Cost in minutes. For example, AluSec 600 gives 10.0.
        double cAlu = this.Tavern.Expeditions.Available[idx].AluSec / 60.0;

        checkBuyBeer(cAlu);

        // Gives up quietly when ALU is still short after buying beer (mushroom reserve, beer
        // limit). The next call tries again.
        if (this.Tavern.CurrentALU < cAlu)
            return;

        if (Bag.IsFull)
        {
            Bag.Sell();
        }
        if (Bag.IsFull && Settings.TavernInventoryFull != TavernItemFullHandling.Ignore)
        {
            handleFullBackpack();
            return;
        }

        if (Bag.IsFull)
            Log.writeLog(TorleLix.Properties.Resources.LogQuestStartItemFull, LogWeight.Info, LogSource.Tavern);

        // Reads the chosen entry again only for the log line. "err" is shown if the list has
        // disappeared.
        AvailableExpedition? chosenExpeditionMetadata = this.Tavern?.Expeditions?.Available?.Skip(idx).FirstOrDefault();
        string chosenExpeditionType = chosenExpeditionMetadata == null ? "err" : new ExpeditionLocalized(chosenExpeditionMetadata.Target).ToString();
        Log.Info(TorleLix.Properties.Resources.Starting_expedition + " " + chosenExpeditionType, LogSource.Tavern);

        // The server expects a 1-based position, so list index 0 is sent as 1.
        Response sr = RefAccount.Send(new ExpeditionStartCommand(idx + 1));
        if (sr.IsError)
        {
            RefAccount.Log.writeLog("Could not start Expedition: " + sr.ErrorString, LogWeight.Error, LogSource.RequestResponse);
        }

        RefAccount.NotifyPropertyChanged("Tavern");
    }

    /// <summary>
    /// Chooses a reward by walking ExpeditionItemPriority in order and taking the first offered
    /// reward whose type matches. If none match, the first offered reward (index 0) is taken.
    /// Afterwards any waiting stage is handled in the same call.
    /// </summary>
    private void PickExpeditionReward(ExpeditionRewardStage expeditionRewardStage)
    {
        int idx = 0;
        List<RewardType> rewardTypes = expeditionRewardStage.Rewards.Select(a => a.Type).ToList();
        string rewardsString = string.Join(", ", rewardTypes.Select(e => e.ToLocalizedString()));
        Log.writeLog(TorleLix.Properties.Resources.ExpeditionRewards + " " + rewardsString, LogWeight.Info, LogSource.Tavern);

        foreach (RewardTypeLocalized prio in Settings.ExpeditionItemPriority)
        {
            int rewardTypeIndex = rewardTypes.IndexOf(prio.RewardType);
            if (rewardTypeIndex != -1)
            {
                // The first priority hit wins, even if a later priority entry also appears among
                // the rewards.
                idx = rewardTypeIndex;
                break;
            }
        }

        Log.writeLog(TorleLix.Properties.Resources.PickReward + rewardTypes.Skip(idx).FirstOrDefault().ToString(), LogWeight.Info, LogSource.Tavern);
        // 1-based, matching the position in the offered reward list.
        Response expR = RefAccount.Send(new ExpeditionPickEncounterCommand(idx + 1));
        if (expR.IsError)
        {
            RefAccount.Log.writeLog(TorleLix.Properties.Resources.ExpRewardFailure + expR.ErrorString, LogWeight.Error, LogSource.RequestResponse);
            RefAccount.NotifyPropertyChanged("Tavern");
            return;
        }

        // Same follow-up as after the boss: a waiting stage that the pick produced is handled
        // right away.
        ExpeditionWaitingStage? rewardWaitstage = this.Tavern.Expeditions?.Active?.CurrentStage() as ExpeditionWaitingStage;
        if (rewardWaitstage != null)
        {
            HandleExpeditionWait(rewardWaitstage);
        }

        RefAccount.NotifyPropertyChanged("Tavern");
    }

    /// <summary>
    /// Scores each offered encounter and picks the highest. The score starts from the encounter's
    /// Heroism, gets strategy bonuses, and is then overwritten or raised depending on how the
    /// encounter relates to the run's target. Floors, keys still needed and backpack contents
    /// decide the case.
    /// </summary>
    private void PickExpeditionEncounter(Expedition active, ExpeditionEncounterStage encounterStage)
    {
        int currentFloor = active.CurrentFloor;
        ExpeditionThing target = active.TargetThing;
        int targetCurrent = active.TargetCurrent;
        int targetAmount = active.TargetAmount;
        List<ExpeditionThing> backpackItems = active.Items;
        var encounters = encounterStage.Encounters;

        string encountersString = string.Join(", ", encounters.Select(e => e.Type.ToLocalizedString()));
        Log.writeLog(TorleLix.Properties.Resources.Available_Expedition_Encounters + encountersString, LogWeight.Info, LogSource.Tavern);

        // Floors are counted up to 9. For example, floor 5 gives 4 floors remaining.
        int floorsRemaining = 9 - currentFloor;
        // For example, a target amount of 3 with 1 collected gives 2 still needed. Zero or less
        // means the target is already met.
        int keysNeeded = targetAmount - targetCurrent;

        int bestEncounterIndex = -1;
        // Starts below any score set here, so the first encounter always becomes the best unless
        // its Heroism is -100 or lower.
        int bestHeroismScore = -100;

        for (int i = 0; i < encounters.Count; i++)
        {
            var encounter = encounters[i];
            int heroismScore = encounter.Heroism;

            // The Gold strategy adds bonuses on top of Heroism: +200 for a suitcase, and +100 for
            // a key while more than one floor remains. The target-related cases below replace the
            // score outright, so these bonuses survive only in the bounty-key case and for
            // encounters that match no case.
            if (RefAccount.Settings.ExpeditionStrategy == ExpeditionStrategy.Gold)
            {
                if (encounter.Type == ExpeditionThing.Key && (floorsRemaining) > 1)
                    heroismScore += 100;

                else if (encounter.Type == ExpeditionThing.Suitcase)
                    heroismScore += 200;
            }

            // The target itself gets a fixed score, but only if enough floors remain to still
            // collect all keys. For example, on floor 5 needing 2 (4 remaining), the target scores
            // 18 and replaces Heroism.
            if (encounter.Type == target)
            {
                if (floorsRemaining >= keysNeeded)
                {
                    if (keysNeeded == 1 && currentFloor > 8)
                        heroismScore = 25;
                    else if (keysNeeded > 0)
                        heroismScore = 18;
                }
            }
            else if (target.TargetPredecessors().Contains(encounter.Type))
            {
                // An item that leads to the target needs one extra floor left. For example, floor
                // 5 needing 2: 4 >= 3, so it scores 12, below the target's 18.
                if (floorsRemaining >= keysNeeded + 1) // If we have a chance to find target after picking this, i.e floorsRemaining (after this one) >= keysNeeded
                {
                    if (keysNeeded == 1 && currentFloor > 8)
                        heroismScore = 22;
                    else if (keysNeeded > 0)
                        heroismScore = 12;
                }
            }
            else if (encounter.Type.IsBountyFor().Length != 0)
            {
                // consider bounty for target
                ExpeditionThing[] targetBountys = encounter.Type.IsBountyFor();

                // Up to floor 7, or once the target is met, a bounty scores 10 if it serves the
                // target and 5 otherwise. On floor 8 with keys still needed it scores only if the
                // backpack already holds an item leading to its goal. On later floors it keeps its
                // Heroism.
                if (currentFloor <= 7 || keysNeeded <= 0)
                {
                    if (targetBountys.Contains(target))
                    {
                        heroismScore = 10;
                    }
                    else
                    {
                        heroismScore = 5;
                    }
                }
                else
                {
                    // more priority, if it's the last round and the bonus could be picked
                    if (currentFloor == 8)
                    {
                        // if already in the inventory
                        if (encounter.Type.IsBountyFor().Any(a => a.TargetPredecessors().Any(s => backpackItems.Contains(s))))
                        {
                            if (encounter.Type.IsBountyFor().Contains(target))
                            {
                                heroismScore = 8;
                            }
                            else
                            {
                                heroismScore = 3;
                            }
                        }
                    }
                }
            }
            else
            {
                // more priority, if it's a key to a bounty and:
                //  * we could use the bounty for this round OR
                //  * we could only gather the bounty for the next round
                foreach (ExpeditionThing bagItem in backpackItems)
                {
                    foreach (ExpeditionThing bountyTarget in bagItem.IsBountyFor())
                    {
                        if (bountyTarget.TargetPredecessors().Contains(encounter.Type))
                        {
                            if (floorsRemaining > keysNeeded)
                            {
                                heroismScore += 5;
                            }
                            else
                            {
                                heroismScore += 3;
                            }
                        }
                    }
                }
            }

            // The strict comparison keeps the earliest encounter among equal scores.
            if (heroismScore > bestHeroismScore)
            {
                bestHeroismScore = heroismScore;
                bestEncounterIndex = i;
            }
        }

        // Converts to the server's 1-based choice. With no encounters the index stays -1, so
        // choice 1 is sent.
        int encounterIndexToPick = int.Max(1, bestEncounterIndex + 1);

        Log.writeLog(TorleLix.Properties.Resources.Picking_encounter + encounters.Skip(bestEncounterIndex).FirstOrDefault()?.Type.ToLocalizedString(), LogWeight.Info, LogSource.Tavern);

        Response encounterPickResponse = RefAccount.Send(new ExpeditionPickEncounterCommand(encounterIndexToPick));
        if (encounterPickResponse.IsError)
        {
            RefAccount.Log.writeLog(TorleLix.Properties.Resources.Could_not_choose_expedition_encounter + encounterPickResponse.ErrorString, LogWeight.Error, LogSource.RequestResponse);
        }

        RefAccount.NotifyPropertyChanged("Tavern");
    }

    /// <summary>
    /// Waits a random 0.5 to 1.5 seconds, then checks the waiting stage. If the wait is over,
    /// choice 1 is sent to move on. If it is long enough and glasses are available and enabled, it
    /// is skipped with a quicksand glass. Otherwise nothing happens and a later call comes back.
    /// </summary>
    private void HandleExpeditionWait(ExpeditionWaitingStage ews)
    {
        Thread.Sleep(Random.Shared.Next(500, 1500)); // To not fail at the connection level due to spamming requests, wait a bit...
        // Remaining wait in minutes, measured against local time. It is zero or negative once
        // BusyUntil has passed.
        double busyRemaining = (ews.BusyUntil - DateTime.Now).TotalMinutes;
        if (busyRemaining <= 0)
        {
            RefAccount.Send(new ExpeditionPickEncounterCommand(1));
            return;
        }
        if (Settings.SkipQuestsWithGlass && RefAccount.QuickSandGlassAmount > 0
                    && busyRemaining >= Settings.SkipQuestsWithGlassMinutes)
        {
            Tavern.skipExpedition(SkipType.Glass);
        }
    }

    /// <summary>
    /// Decides quest or expedition mode. A running action fixes the mode. Otherwise it tries to
    /// switch the server's default to the user's preference, but only when ALU is full (99.99 or
    /// more), no beer has been used and the level is not 1. Any other case only logs a warning when
    /// the modes differ. It returns the server-side setting as read after any change attempt.
    /// </summary>
    private AdventureSetting? GetAdventureSetting()
    {
        if (RefAccount.CurrentAction == ActionType.Expedition)
            return AdventureSetting.Expedition;
        if (RefAccount.CurrentAction == ActionType.Quest)
            return AdventureSetting.Quest;

        AdventureSetting? expedDefault = Tavern.ExpeditionSetting;

        if (expedDefault == null)
            return null;

        // The two flags together block a change unless ALU is full, no beer is used
        // and the level is above 1.
        bool freshLevelOne = RefAccount.ALU >= 99.99 && RefAccount.Level == 1 && RefAccount.UsedBeer == 0;
        bool aluSpent = RefAccount.ALU < 99.99 || RefAccount.UsedBeer > 0;
        AdventureSetting desired = RefAccount.Settings.TavernPreferExpedition ? AdventureSetting.Expedition : AdventureSetting.Quest;

        if (freshLevelOne || aluSpent)
        {
            if (desired != expedDefault)
            {
                RefAccount.Log.writeLog("Can not change the expedition preference today. Doing " + expedDefault.ToString() + "s instead today", LogWeight.Warn, LogSource.RequestResponse);
            }
        }
        else
        {
            if (!hasFailedChanging && expedDefault != desired)
            {
                // One attempt per tasker instance. Whether it fails with an error or has no
                // visible effect, hasFailedChanging stops further tries and the old mode stays in
                // use.
                Response sr = RefAccount.Send(new UserSettingsUpdateCommand(desired));
                if (sr.IsError)
                {
                    RefAccount.Log.writeLog("Error changing expedition preference: " + sr.ErrorString + ". Trying to do " + expedDefault.ToString() + "s instead", LogWeight.Error, LogSource.RequestResponse);
                    hasFailedChanging = true;
                }
                else
                {
                    if (this.Tavern.ExpeditionSetting != desired)
                    {
                        RefAccount.Log.writeLog("Changing the expedition settings did nothing. Trying to do " + expedDefault.ToString() + "s instead", LogWeight.Error, LogSource.RequestResponse);
                        hasFailedChanging = true;
                    }
                    else if (!this.Tavern.ExpeditionSetting.HasValue)
                    {
                        RefAccount.Log.writeLog("Changing the expedition settings broke the tavern", LogWeight.Error, LogSource.RequestResponse);
                        hasFailedChanging = true;
                    }
                }
            }
        }
        return this.Tavern.ExpeditionSetting;
    }

    /// <summary>
    /// Fights the guild portal only when the account has a guild, the portal setting is on and it
    /// has not been fought yet. Guild fights are skipped when GuildFights is off. The call blocks
    /// on the async task until it completes.
    /// </summary>
    private void FightGuildPortal()
    {
        if (RefAccount.Guild != null && RefAccount.Settings.GuildPortal && !RefAccount.PortalFought)
        {
            bool skip = !RefAccount.Settings.GuildFights;
            RefAccount.Taskers.Guild.DoGuildPortal(skip).Wait();
        }
    }

    /// <summary>
    /// Builds one multi-line log entry listing each offered expedition with its index, locations,
    /// duration and target.
    /// </summary>
    private void logExpedition()
    {
        string logText = Properties.Resources.LogEnterTaverne + Environment.NewLine;
        for (int i = 0; i < this.Tavern.Expeditions.Available.Count; i++)
        {
            var expedition = this.Tavern.Expeditions.Available[i];

            logText += string.Format(
                                Properties.Resources.ExpeditionLog,
                                i,
                                expedition.Location1.ToLocalizedString(),
                                expedition.Location2.ToLocalizedString(),
                                SFTools.sectomin(expedition.AluSec, false),
                                new ExpeditionLocalized(expedition.Target)
                                );
            logText += Environment.NewLine;
        }
        Log.writeLog(logText, LogWeight.Info, LogSource.Tavern);
    }
    /// <summary>
    /// Builds one log entry for the three quests with gold, XP, their ratios, item profit,
    /// duration, red marker and location. It expects all three quests to be loaded.
    /// </summary>
    private void logQuests()
    {
        string logText = Properties.Resources.LogEnterTaverne + Environment.NewLine;
        foreach (Quest q in new Quest[] { this.Tavern.Quest1, this.Tavern.Quest2, this.Tavern.Quest3 })
        {
            string itemstat = "";

            if (q.Item != null)
            {
                itemstat = Environment.NewLine + string.Format(
                                                        Properties.Resources.LogItemFound,
                                                        q.Item.getCurrentMaxProfit(RefAccount).Pretty(),
                                                        ""
                                                        );
            }

            logText += string.Format(
                                Properties.Resources.LogQuestEigenschaften,
                                q.Index,
                                q.Gold.Pretty(),
                                q.GoldRatio.Pretty(),
                                q.Experience.Pretty(),
                                Math.Round(q.ExperienceRatio, 3).Pretty(),
                                itemstat,
                                SFTools.sectomin(q.Duration, false),
                                q.RedQuest ? Properties.Resources.LogQuestRed : "",
                                q.QuestLocationString()
                                );
            logText += Environment.NewLine;
        }
        Log.writeLog(logText, LogWeight.Info, LogSource.Tavern);
    }

    /// <summary>
    /// All conditions must hold. The tavern is enabled and not finished, the account is idle or its
    /// busy time has passed, any full-bag lock has expired, and IsTavernPossible agrees.
    /// </summary>
    private bool IsAllowedToEnterTavern()
    {
        return Settings.Tavern
            && !IsTavernFinished()
            && (RefAccount.BusyUntil < DateTime.Now || RefAccount.CurrentAction == ActionType.None) //, because Einsammeln triggert keine neue Arbeitszeit
            && tavernLock <= DateTime.Now
            && IsTavernPossible();
    }

    /// <summary>
    /// Buys beer until the budget is reached or limits stop it. The count is 1 when
    /// BuyBeerSeparatly is set, otherwise all remaining beers, capped at 5 and at the mushrooms
    /// above MinMushrooms. For example, MaxBeer 10, UsedBeer 3 and 12 mushrooms with a reserve of
    /// 10 give min(7, 5, 2) = 2. ALU is not checked again between purchases.
    /// </summary>
    private void checkBuyBeer(double maxAlu)
    {
        // Nothing is bought when the daily beer limit is used up or ALU already covers the budget.
        if (Tavern.MaxBeer <= Tavern.UsedBeer || Tavern.CurrentALU >= maxAlu) return;

        Log.writeLog(Properties.Resources.LogBuyBeerBegin, LogWeight.Info, LogSource.Tavern);

        int beerCount = Settings.BuyBeerSeparatly ? 1 : Tavern.MaxBeer - Tavern.UsedBeer;
        if (beerCount > 5) beerCount = 5;
        if (beerCount > RefAccount.Mushrooms - Settings.MinMushrooms) beerCount = RefAccount.Mushrooms - Settings.MinMushrooms;
        // With the ThirstyWanderer belt enchantment and no beer used today, one beer is bought
        // even when mushrooms do not allow it.
        if (beerCount <= 0 && RefAccount.getItem(ItemType.Belt).Enchantment == Enchantment.ThirstyWanderer && Tavern.UsedBeer == 0)
        {
            beerCount = 1;
        }
        for (int i = 0; i < beerCount; ++i)
        {
            // Stops mid-loop once the account has been stopped.
            if (!RefAccount.IsStarted) break;
            this.Tavern.buyBeer();

            if (!Settings.BuyBeerSeparatly)
                Log.writeLog(String.Format(Properties.Resources.LogBuyBeerMultiple, i + 1, beerCount), LogWeight.Info, LogSource.Tavern);
            else
                Log.writeLog(String.Format(Properties.Resources.LogBuyBeerAllAtOnce, 1), LogWeight.Info, LogSource.Tavern);
        }
    }

    /// <summary>
    /// Applies the full-bag setting. Wait locks the tavern for 10 minutes. DoCityguardIfMirror
    /// works one city guard unit only when the player has the mirror, but locks either way.
    /// DoCityguard works one unit with no lock, since the account is then busy. Ignore does
    /// nothing; callers never reach here with it.
    /// </summary>
    private void handleFullBackpack()
    {
        Log.writeLog(Properties.Resources.inventarVollQuest, LogWeight.Warn, LogSource.Tavern);
        switch (Settings.TavernInventoryFull)
        {
            case TavernItemFullHandling.Wait:
                tavernLock = DateTime.Now.AddMinutes(10);
                break;
            case TavernItemFullHandling.DoCityguardIfMirror:
                if (RefAccount.HasMirror)
                { RefAccount.Taskers.Cityguard.work(1); }
                tavernLock = DateTime.Now.AddMinutes(10);
                break;
            case TavernItemFullHandling.DoCityguard:
                RefAccount.Taskers.Cityguard.work(1);
                break;
            case TavernItemFullHandling.Ignore:
                break;
        }
    }

    /// <summary>
    /// Picks a quest by walking the PreferPriority entries in order until one finds a quest, so the
    /// first matching entry wins. It then checks the gold cap and the bag, starts the quest, updates
    /// the running averages and tries one kind of skip.
    /// </summary>
    public void startQuest()
    {
        TavernMode tavernmode = Settings.TavernMode;
        Quest? bestQuest = null;
        string logmode = "";

        foreach (QuestPreferMode qpf in Settings.PreferPriority)
        {
            switch (qpf.PrefMode)
            {
                case PreferMode.Normal:
                    // Works on a copy, so removing rejected quests does not touch the tavern's
                    // list.
                    List<Quest> questList = this.Tavern.Quests.ToList();
                    // With SkipItemQuest, the best quest is dropped if it carries an item and the
                    // best of the remaining ones is tried. The last remaining quest is taken even
                    // with an item. For example, if all three carry items, the first two are
                    // removed and the third is chosen.
                    while (true)
                    {
                        switch (tavernmode)
                        {
                            case TavernMode.Gold:
                                logmode = Tasker.rm.GetString(tavernmode.ToString());
                                bestQuest = questList.OrderByDescending(qu => qu.GoldRatio).ThenBy(qu => Settings.QuestGoldSecondary != TavernMode.XP ? qu.Duration : qu.ExperienceRatio, Settings.QuestGoldSecondary == TavernMode.XP).ThenBy(qu => Settings.QuestGoldSecondary != TavernMode.XP ? qu.ExperienceRatio : qu.Duration, Settings.QuestGoldSecondary != TavernMode.XP).First();
                                break;
                            case TavernMode.XP:
                                logmode = Tasker.rm.GetString(tavernmode.ToString());
                                bestQuest = questList.OrderByDescending(qu => qu.ExperienceRatio).ThenBy(qu => Settings.QuestXPSecondary != TavernMode.Gold ? qu.Duration : qu.GoldRatio, Settings.QuestXPSecondary == TavernMode.Gold).ThenBy(qu => Settings.QuestXPSecondary != TavernMode.Gold ? qu.GoldRatio : qu.Duration, Settings.QuestXPSecondary != TavernMode.Gold).First();
                                break;
                            // Shortest quest first. Ties go to the higher gold ratio, or the
                            // higher XP ratio when QuestTimeSecondary is XP.
                            case TavernMode.Time:
                                logmode = Tasker.rm.GetString(tavernmode.ToString());
                                bestQuest = questList.OrderBy(qu => qu.Duration).ThenByDescending(qu => Settings.QuestTimeSecondary != TavernMode.XP ? qu.GoldRatio : qu.ExperienceRatio).ThenByDescending(qu => Settings.QuestTimeSecondary != TavernMode.XP ? qu.ExperienceRatio : qu.GoldRatio).First();
                                break;
                            // Gets questList as it stands, so quests already removed in this loop
                            // are not offered to the smart choice.
                            case TavernMode.Smart:
                                logmode = Tasker.rm.GetString(tavernmode.ToString());
                                bestQuest = GetSmartQuest(Settings.SmartType, questList);
                                break;
                            default:
                                throw new ArgumentException("TavernMode falsch konfiguriert");
                        }
                        questList.Remove(bestQuest);
                        if (!Settings.SkipItemQuest) break;
                        if (bestQuest.Item != null)
                        {
                            if (questList.Count > 0) continue;
                        }
                        break;
                    }
                    break;
                // Only with room in the bag. An epic-item quest is chosen, and a quest with an
                // EpicItemBag item then replaces it, unless every quest offers such an item.
                case PreferMode.EpicItem:
                    if (!Bag.IsFull)
                    {
                        IEnumerable<Quest> epicquest = Tavern.Quests.Where(quest => quest.Item != null && quest.Item.isEpic);
                        if (epicquest.Any())
                        {
                            logmode = Tasker.rm.GetString(qpf.PrefMode.ToString());
                            bestQuest = epicquest.First();
                        }

                        IEnumerable<Quest> backpackquest = Tavern.Quests.Where(quest => quest.Item != null && quest.Item.Position == ItemType.EpicItemBag);
                        if (backpackquest.Any() && backpackquest.Count() != Tavern.Quests.Length)
                        {
                            logmode = Tasker.rm.GetString(qpf.PrefMode.ToString());
                            bestQuest = backpackquest.First();
                        }
                    }
                    break;
                case PreferMode.BetterItem:
                    if (!Bag.IsFull)
                    {
                        // Checks the player and, when EquipCompanion is set, the three companions.
                        // Companions that are null are skipped. The first fighter with any
                        // qualifying quest wins, and the quest with the largest item boost is
                        // chosen for it.
                        var fighters = !Settings.EquipCompanion ? new EquippableFighter[] { RefAccount } : new EquippableFighter[] { RefAccount, RefAccount.CompanionWarrior, RefAccount.CompanionMage, RefAccount.CompanionScout };
                        IItemEvaluator eval = IItemEvaluator.Instance;
                        foreach (var f in fighters)
                        {
                            if (f == null) { continue; }

                            // A quest qualifies when its item is equippable by the fighter, the
                            // evaluator finds it useful against the item in the same slot, and its
                            // boost including gems is above MinItemBoostInPercent.
                            Quest[] q = this.Tavern.Quests.Where(quest =>
                                                    quest.Item != null &&
                                                    f.canEquipItem(quest.Item) &&
                                                    eval.IsUsefulFor(f, quest.Item, f.getItem(quest.Item.Position)) &&
                                                    eval.CheckItemBoost(f, quest.Item, ItemType.None, considerGem: true) > Settings.MinItemBoostInPercent
                                                ).ToArray();
                            if (q.Any())
                            {
                                bestQuest = q.OrderByDescending(quest => eval.CheckItemBoost(f, quest.Item, ItemType.None, considerGem: true)).First();
                                // The gem name is added to the log only when the item has a gem
                                // whose type is not Unknown.
                                logmode = Tasker.rm.GetString(qpf.PrefMode.ToString()) + (bestQuest.Item?.Gem is not { GemType: not GemType.Unknown } ? "" : " (" + Tasker.rm.GetString("WithGem") + " " + Enum.GetName(bestQuest.Item.Gem.GemType.GetType(), bestQuest.Item.Gem.GemType) + ") ");
                                break;
                            }
                        }
                    }
                    break;
                case PreferMode.MonsterforSA:
                    // Taken only when the album exists and its FinishedStuff is loaded. The first
                    // quest whose hasAlbumMonster is false is chosen.
                    IEnumerable<Quest> missingalbumquest = Tavern.Quests.Where(quest => !quest.hasAlbumMonster);
                    if (missingalbumquest.Any() && RefAccount.Album.Exists && RefAccount.Album.FinishedStuff != null)
                    {
                        logmode = Tasker.rm.GetString(qpf.PrefMode.ToString());
                        bestQuest = missingalbumquest.First();
                    }
                    break;
                case PreferMode.PlayEvents:
                    // The switch matches the event value exactly. The combined-flag case catches
                    // only that exact combination, and any other event leaves the choice
                    // unchanged.
                    switch (RefAccount.Event)
                    {
                        case Event.MushroomEvent:
                        case Event.ExperienceEvent | Event.EpicEvent | Event.GoldEvent | Event.MushroomEvent:
                            logmode = Tasker.rm.GetString(qpf.PrefMode.ToString());
                            bestQuest = Tavern.Quests.OrderBy(qu => qu.Duration)
                                .ThenByDescending(qu => qu.ExperienceRatio)
                                .ThenByDescending(qu => qu.GoldRatio)
                                .First();
                            break;
                        case Event.GoldEvent:
                            logmode = Tasker.rm.GetString(qpf.PrefMode.ToString());
                            bestQuest = Tavern.Quests.OrderByDescending(qu => qu.GoldRatio)
                                .ThenByDescending(qu => qu.ExperienceRatio)
                                .ThenBy(qu => qu.Duration)
                                .First();
                            break;
                        case Event.ExperienceEvent:
                            logmode = Tasker.rm.GetString(qpf.PrefMode.ToString());
                            bestQuest = Tavern.Quests.OrderByDescending(qu => qu.ExperienceRatio)
                                .ThenByDescending(qu => qu.GoldRatio)
                                .ThenBy(qu => qu.Duration)
                                .First();
                            break;
                    }
                    break;
                case PreferMode.KeysAndShards:
                    // Shards, dungeon keys and toilet keys count. The first such quest is taken,
                    // and only with room in the bag.
                    IEnumerable<Quest> shardOrKeyQuests = Tavern.Quests.Where(qu => qu.Item != null && (qu.Item.Position == ItemType.Shard || qu.Item.Position == ItemType.Dungeonkey || qu.Item.Position == ItemType.ToiletKey));
                    if (shardOrKeyQuests.Any() && !Bag.IsFull)
                    {
                        logmode = Tasker.rm.GetString(qpf.PrefMode.ToString());
                        bestQuest = shardOrKeyQuests.First();
                    }
                    break;
                case PreferMode.ItemForWitch:
                    // Requires the witch to be available at the player's level and room in the
                    // bag. The first quest whose item the witch can use under the current
                    // sub-event is taken.
                    if (Witch.IsWitchAvailable(RefAccount.getLevel()) && !Bag.IsFull)
                    {
                        IEnumerable<Quest> itemForWitchQuests = Tavern.Quests.Where(qu => qu.Item != null && RefAccount.Server.Witch.CanUseItem(qu.Item, RefAccount.SubEvent));
                        if (itemForWitchQuests.Any())
                        {
                            logmode = Tasker.rm.GetString(qpf.PrefMode.ToString());
                            bestQuest = itemForWitchQuests.First();
                        }
                    }
                    break;
                case PreferMode.RedQuests:
                    IEnumerable<Quest> redQuests = Tavern.Quests.Where(quest => (quest.RedQuest));
                    if (redQuests.Any())
                    {
                        logmode = Tasker.rm.GetString(qpf.PrefMode.ToString());
                        bestQuest = redQuests.First();
                    }
                    break;
                case PreferMode.MissingPet:
                    // The finish time is estimated as now plus the quest duration. The first quest
                    // at whose location and finish time some findable pet's requirements hold is
                    // taken.
                    foreach (Quest cQuest in Tavern.Quests)
                    {
                        DateTime finishTime = DateTime.Now.AddSeconds(cQuest.Duration);
                        if (RefAccount.PetCollection.Where(p => p.CanBeFound && p.requirementsMet(cQuest.QuestLocation, finishTime)).Any())
                        {
                            logmode = Tasker.rm.GetString(qpf.PrefMode.ToString());
                            bestQuest = cQuest;
                            break;
                        }
                    }
                    break;
            }
            // The first entry that finds a quest wins; later entries are not asked.
            if (bestQuest != null)
                break;
        }
        // Reached when no preference entry produced a quest.
        if (bestQuest == null)
        {
            Log.writeLog("No quest was chosen, every quest seemed unsuitable.", LogWeight.Error, LogSource.Tavern);
            return;
        }

        // If the quest's gold would push the account above the server's gold cap, gold is spent on
        // skills when Skills is on. Without it the quest is not started.
        if ((RefAccount.Gold + bestQuest.Gold) > RefAccount.Server.GetMaxGold() && Settings.Skills)
        {
            RefAccount.SkillTool.skill(RefAccount.EffectiveGold);
        }
        else if ((RefAccount.Gold + bestQuest.Gold) > RefAccount.Server.GetMaxGold() && !Settings.Skills)
        {
            Log.writeLog(string.Format(Properties.Resources.Goldstandzuhoch, RefAccount.Server.GetMaxGold().Pretty()), LogWeight.Warn, LogSource.Tavern);
            return;
        }

        // Same bag handling as the other paths. Selling comes first, and only a bag still full
        // afterwards triggers the full-bag setting.
        if (Bag.IsFull)
        {
            Bag.Sell();
        }
        if (Bag.IsFull && Settings.TavernInventoryFull != TavernItemFullHandling.Ignore)
        {
            handleFullBackpack();
            return;
        }

        if (Bag.IsFull)
            Log.writeLog(Properties.Resources.LogQuestStartItemFull, LogWeight.Info, LogSource.Tavern);

        // If the start fails, nothing after this runs: no log, no average update, no skip.
        if (!this.Tavern.StartQuest(bestQuest))
        {
            return;
        }
        Log.writeLog(string.Format(Properties.Resources.LogQuestStarted, bestQuest.Index, logmode), LogWeight.Info, LogSource.Tavern);

        // Updates the stored running averages used by the smart mode. For each non-red quest it
        // computes (average × count + ratio) / (count + 1) and keeps the largest, rounded to 2.
        // For example, average 10, count 4 and ratios 12 and 15 give (40 + 15) / 5 = 11.
        if (Tavern.Quests.Where(qu => !qu.RedQuest).Any())
        {
            Settings.XpAverage = Math.Round(Tavern.Quests.Where(qu => !qu.RedQuest).Select(qu => (Settings.XpAverage * Settings.QuestCount + qu.ExperienceRatio) / (Settings.QuestCount + 1)).Max(), 2);
            Settings.GoldAverage = Math.Round(Tavern.Quests.Where(qu => !qu.RedQuest).Select(qu => (Settings.GoldAverage * Settings.QuestCount + qu.GoldRatio) / (Settings.QuestCount + 1)).Max(), 2);
            Settings.QuestCount++;
        }

        // Only one skip is tried, in this order: the free skip during the SkipAdventure sub-event,
        // then a quicksand glass for quests of at least the configured minutes, then mushrooms
        // during happy hour while mushrooms stay above the reserve.
        if (Settings.SkipQuests && RefAccount.SubEvent.HasFlag(SubEvent.SkipAdventure))
        {
            Tavern.skipQuest(SkipType.None);
            return;
        }
        if (Settings.SkipQuestsWithGlass && RefAccount.QuickSandGlassAmount > 0 && bestQuest.Duration / 60.0 >= Settings.SkipQuestsWithGlassMinutes)
        {
            Tavern.skipQuest(SkipType.Glass);
            return;
        }
        if (Tavern.IsHappyHour && Settings.SkipQuestsWithMush
                    && Settings.MinMushrooms < RefAccount.Mushrooms)
        {
            Tavern.skipQuest(SkipType.Mushroom);
        }
    }

    /// <summary>
    /// Smart choice. Time returns the shortest quest directly. For XP or Gold, the best quest by
    /// that ratio is taken only if its ratio beats the stored average times SmartMod; otherwise the
    /// choice falls back to the Alternate mode. None or Smart as a mode throws.
    /// </summary>
    private Quest GetSmartQuest(SmartType type, List<Quest> questList)
    {
        IEnumerable<Quest> maxqlist = Array.Empty<Quest>();

        int maxqid = 0;
        double average = 0.0;
        double highestRatio = 0.0;

        // NaN averages would make every comparison false, so both are reset to 0. With a zero
        // average, any quest with a positive ratio passes.
        if (double.IsNaN(Settings.XpAverage) || double.IsNaN(Settings.GoldAverage))
        {
            Settings.XpAverage = 0.0;
            Settings.GoldAverage = 0.0;
            Log.writeLog("SMART-Durchschnittswerte ungültig! Zurückgesetzt auf 0", LogWeight.Warn, LogSource.Tavern);
        }

        switch (type.First)
        {
            case TavernMode.None:
            case TavernMode.Smart:
                throw new InvalidOperationException();
            case TavernMode.Time:
                return questList.OrderBy(qu => qu.Duration).ThenByDescending(qu => Settings.QuestTimeSecondary != TavernMode.XP ? qu.GoldRatio : qu.ExperienceRatio).ThenByDescending(qu => Settings.QuestTimeSecondary != TavernMode.XP ? qu.ExperienceRatio : qu.GoldRatio).First();
            case TavernMode.XP:
                average = Settings.XpAverage * GlobalSettings.Settings.SmartMod;

                maxqlist = questList.OrderByDescending(qu => qu.ExperienceRatio).ThenBy(qu => Settings.QuestXPSecondary != TavernMode.Gold ? qu.Duration : qu.GoldRatio, Settings.QuestXPSecondary == TavernMode.Gold).ThenBy(qu => Settings.QuestXPSecondary != TavernMode.Gold ? qu.GoldRatio : qu.Duration, Settings.QuestXPSecondary != TavernMode.Gold);

                maxqid = maxqlist.First().Index;
                highestRatio = maxqlist.First().ExperienceRatio;
                break;
            case TavernMode.Gold:
                average = Settings.GoldAverage * GlobalSettings.Settings.SmartMod;

                maxqlist = questList.OrderByDescending(qu => qu.GoldRatio).ThenBy(qu => Settings.QuestGoldSecondary != TavernMode.XP ? qu.Duration : qu.ExperienceRatio, Settings.QuestGoldSecondary == TavernMode.XP).ThenBy(qu => Settings.QuestGoldSecondary != TavernMode.XP ? qu.ExperienceRatio : qu.Duration, Settings.QuestGoldSecondary != TavernMode.XP);

                maxqid = maxqlist.First().Index;
                highestRatio = maxqlist.First().GoldRatio;
                break;
        }

        // Passing the threshold asks for the settings, and with them the averages, to be saved.
        if (highestRatio > average)
        {
            IniFile.Instance.RequestSave(); // saving the average
            return maxqlist.First();
        }

        // The fallback log shows how far the best ratio falls short, in absolute terms and as a
        // percentage. For example, average 10 and best 8 give 2 and 20%.
        Log.writeLog(String.Format(
                            Properties.Resources.SmartFallback,
                            Tasker.rm.GetString(type.Alternate.ToString()),
                            Tasker.rm.GetString(type.First.ToString()),
                            Tasker.rm.GetString(type.First.ToString()),
                            maxqid,
                            Math.Round(average - highestRatio, 2),
                            Math.Round((100.0 - (highestRatio / average * 100.0)), 2)
                        )
                 , LogWeight.Info, LogSource.Tavern);

        // Orders by the Alternate mode with the same secondary rules as the main modes.
        return type.Alternate switch
        {
            TavernMode.None or TavernMode.Smart => throw new InvalidOperationException(),
            TavernMode.Time => questList.OrderBy(qu => qu.Duration).ThenByDescending(qu => Settings.QuestTimeSecondary == TavernMode.XP ? qu.ExperienceRatio : qu.GoldRatio).ThenByDescending(qu => Settings.QuestTimeSecondary == TavernMode.XP ? qu.GoldRatio : qu.ExperienceRatio).First(),
            TavernMode.XP => questList.OrderByDescending(qu => qu.ExperienceRatio).ThenBy(qu => Settings.QuestXPSecondary == TavernMode.Gold ? qu.GoldRatio : qu.Duration).ThenBy(qu => Settings.QuestXPSecondary == TavernMode.Gold ? qu.Duration : qu.GoldRatio).First(),
            TavernMode.Gold => questList.OrderByDescending(qu => qu.GoldRatio).ThenBy(qu => Settings.QuestGoldSecondary == TavernMode.XP ? qu.ExperienceRatio : qu.Duration).ThenBy(qu => Settings.QuestGoldSecondary == TavernMode.XP ? qu.Duration : qu.ExperienceRatio).First(),
        };
    }
}
