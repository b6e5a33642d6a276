/*
 * Automates the fortress side of one account: a fight loop attacks opponents, rerolls them or
 * answers counterattack mails, and other entry points train and upgrade units, upgrade buildings,
 * gather wood and stone, toggle the gather timer and run gem searches. DoFights runs on a
 * background task started by StartFortressFightTask, and only one runs at a time. Timing is held
 * in _nextAttackCheck and _nextCounterattackCheck, and setting either to default makes the next
 * check due at once. Building upgrades can be handed to the money saver with DoALevelUp as the
 * callback, which then also pops the head of the custom build order.
 */
using TorleLix.Exceptions;
using Resources = TorleLix.Properties.Resources;

namespace TorleLix.Common;

public class FortressTasker : Tasker {
    /// <summary>
    /// Levels up the building without the extra flag and, only when that succeeded and the custom
    /// build order is active, drops the first entry of FortressOrderPriority so the next custom
    /// building becomes the head.
    /// </summary>
    private readonly Action<FortressBuilding, Settings> DoALevelUp = (building, setting) => {
        if (building.LevelUp(false) && setting.FortressBuildingOrder == BuildingOrder.Custom) {
            removeBuildingFromCustomOrder(setting);
        }
    };

    /// <summary>
    /// Starts at default, so it already lies in the past when DoFights first reads it.
    /// </summary>
    private DateTime _nextCounterattackCheck;
    /// <summary>
    /// The first fight check is held back by a random 30 to 89 seconds after construction.
    /// </summary>
    private DateTime _nextAttackCheck = DateTime.Now.AddSeconds(Random.Shared.Next(30, 90));

    public FortressTasker(Account a) : base(a) { }
    protected override LogSource LogSource => LogSource.Fortress;
    private Fortress Fortress => RefAccount.Fortress;
    private FortressUnit Soldiers => Fortress.Units[FortressUnitType.Soldier];

    /// <summary>
    /// Starts completed, so the first StartFortressFightTask call may launch DoFights, and later
    /// calls are ignored while a run is still going.
    /// </summary>
    private Task FightTask = Task.CompletedTask;
    public void StartFortressFightTask() {
        if (!RefAccount.IsActive || FightTask.IsCompleted == false) {
            return;
        }

        FightTask = Task.Run(DoFights);
    }

    /// <summary>
    /// Sleeps until _nextAttackCheck, then either attacks the current opponent, takes a free
    /// reroll, attacks a counterattack sender, or falls back to attemptAttackReroll; each path sets
    /// the next check time.
    /// </summary>
    private async Task DoFights() {
        var wait = _nextAttackCheck - DateTime.Now;
        if (wait > TimeSpan.Zero) {
            await Task.Delay(wait);
            if (!RefAccount.IsActive) {
                return;
            }
        }

        // The next check is booked 120 to 399 seconds ahead before any early return, so every exit
        // below keeps at least this spacing unless a later line overrides it.
        var waitTime = TimeSpan.FromSeconds(Random.Shared.Next(120, 400));
        _nextAttackCheck = DateTime.Now + waitTime;
        if (Fortress == null || !Settings.FortressAttacks) {
            return;
        }

        // Also stops when the soldier count does not exceed the minimum configured for the
        // one-soldier attack.
        if (Soldiers.Count == 0 || Soldiers.Count <= Settings.FortressAttackLooseWith1SoldierMinSoldiers) {
            return;
        }

        // Example: MaxCount 120 and FortressAttacksMinStartSoldiers 50 give a threshold of 60, so
        // 59 soldiers stop here.
        if (Soldiers.Count < Soldiers.MaxCount * (Settings.FortressAttacksMinStartSoldiers / 100d)) {
            return;
        }

        var opponent = GetCurrentOpponent();
        if (opponent == null) {
            //Could not get a valid opponent
            return;
        }

        if (EvaluateAttackAgainst(opponent) is { } attemptingSoldiers) {
            // The evaluated size may be larger than the soldiers on hand; the run then ends and
            // waits for the normal interval.
            if (attemptingSoldiers > Soldiers.Count) {
                return;
            }

            Fortress.Attack(attemptingSoldiers, opponent.Name, opponent.PossibleResources);
            _nextAttackCheck = DateTime.Now.AddSeconds(Random.Shared.Next(10, 40));
            return;
        }

        var now = DateTime.Now;
        // Once the free-enemy date has passed, the free reroll is used and the check is made due
        // immediately so the new opponent is evaluated on the next run.
        if (Fortress.FortressNextFreeEnemyDate - now < TimeSpan.Zero) {
            Fortress.RerollEnemy(false);
            _nextAttackCheck = default;
            return;
        }

        // Falls back to attemptAttackReroll unless the combat-log option is on and
        // _nextCounterattackCheck has passed.
        if (!Fortress.Account.Settings.FortressAttackUseCombatlogForReroll || _nextCounterattackCheck > now) {
            attemptAttackReroll(opponent);
            return;
        }

        // Books the next mailbox scan 61 to 84 minutes from now, before any mail is read.
        _nextCounterattackCheck = now.AddHours(1).AddMinutes(Random.Shared.Next(1, 25));
        var counterAttacks = await RefAccount.Mailbox.GetPossibleCounterattacks();
        foreach (var counterAttack in counterAttacks) {
            var name = counterAttack.Sender.Name;
            // The sender who is already the current opponent was evaluated above and is skipped.
            if (name == opponent.Name) {
                continue;
            }

            var res = RefAccount.Send(new CharacterCommand(name));
            if (res.IsError) {
                LogError("Could not look at counterattackable enemy: " + name + " => " + res.ErrorString);
                attemptAttackReroll(opponent);
                return;
            }

            if (res.OtherPlayer == null) {
                LogWarn("Could not look at counterattackable enemy: " + name + " => Invalid player");
                continue;
            }

            // A sender not worth attacking is skipped after a random 250 to 749 ms pause before
            // the next lookup.
            if (EvaluateAttackAgainst(res.OtherPlayer) is not { } counterAttackSoldiers) {
                await Task.Delay(Random.Shared.Next(250, 750));
                continue;
            }

            // Rerolls to the mail at counterAttack.Index so the fortress attack targets that
            // sender; a failure here ends the run without a fallback.
            if (RefAccount.Send(new FortressRerollEnemyCommand(false, counterAttack.Index)) is { IsError: true } reroll) {
                LogError("Could not reroll opponent to: " + name + " => " + reroll.ErrorString);
                return;
            }

            opponent = res.OtherPlayer;
            Fortress.Attack(counterAttackSoldiers, opponent.Name, opponent.PossibleResources);
            _nextAttackCheck = DateTime.Now.AddSeconds(Random.Shared.Next(10, 40));
            // Resets the scan time to default after a counterattack was sent.
            _nextCounterattackCheck = default;
            return;
        }

        attemptAttackReroll(opponent);
    }

    /// <summary>
    /// With the one-soldier option on and at least the configured soldiers, attacks with a single
    /// soldier and makes the next check due at once; otherwise waits until the free-enemy date plus
    /// 10 to 39 seconds.
    /// </summary>
    private void attemptAttackReroll(OtherPlayer opponent) {
        if (Settings.FortressAttackLooseWith1Soldier && Soldiers.Count >= Settings.FortressAttackLooseWith1SoldierMinSoldiers) {
            Fortress.Attack(attackingSoldiers: 1, opponent.Name, opponent.PossibleResources);
            _nextAttackCheck = default;
        }
        else {
            _nextAttackCheck = Fortress.FortressNextFreeEnemyDate.AddSeconds(Random.Shared.Next(10, 40));
        }
    }

    /// <summary>
    /// Refreshes the account and then tries at most twice to load the current enemy; an ID of 0 or
    /// a not-found answer triggers a paid-free reroll and a second try, and two failures give null.
    /// </summary>
    private OtherPlayer GetCurrentOpponent() {
        RefAccount.update();
        for (var i = 0; i < 2; i++) {
            if (Fortress.FortressNextEnemyID == 0) {
                Fortress.RerollEnemy(false);
            }

            var res = RefAccount.Send(new CharacterCommand(Fortress.FortressNextEnemyID.ToString()));
            if (res.ErrorType == ResponseType.ERR_LOGIN_FAILED_OR_PLAYERNOTFOUND) {
                Fortress.RerollEnemy(false);
                continue;
            }

            if (res.IsError) {
                LogError($"Error looking at fortress opponent: {res.ErrorType}");
                return null;
            }

            if (res.OtherPlayer == null) {
                LogError($"$Fortress Response does not contain OtherPlayer");
                return null;
            }

            return res.OtherPlayer;
        }

        return null;
    }

    /// <summary>
    /// Returns how many soldiers to send, or null when the opponent should not be attacked;
    /// DoFights uses both the null and the soldier count.
    /// </summary>
    private int? EvaluateAttackAgainst(OtherPlayer opponent) {
        // Never attacks another account this bot runs on the same server.
        if (Bot.CurrentBot.ThreadSafeAccounts.Any(a => a.Name == opponent.Name && a.Server == RefAccount.Server)) {
            return null;
        }

        if (!HasValidFortress(opponent)) {
            return null;
        }

        // In one-soldier mode an opponent advised at more than one soldier is rejected.
        if (RefAccount.Settings is { FortressAttackType: FortressAttackType.OneSoldier, }
            && opponent.SoldierAdvice > 1) {
            return null;
        }

        var percent = RefAccount.Settings.FortressAttackSoldierPercentModifier;
        // Example with SoldierAdvice 40 and modifier 25: LessSoldiers gives ceil(40 * 0.75) = 30,
        // MoreSoldiers gives ceil(40 * 1.25) = 50.
        var attemptingSoldiers = RefAccount.Settings.FortressAttackType switch {
            FortressAttackType.LessSoldiers => (int)Math.Ceiling(opponent.SoldierAdvice * (1 - percent / 100d)),
            FortressAttackType.MoreSoldiers => (int)Math.Ceiling(opponent.SoldierAdvice * (1 + percent / 100d)),
            FortressAttackType.OneSoldier => 1,
            FortressAttackType.Normal => opponent.SoldierAdvice,
        };

        var loot = opponent.PossibleResources;
        if (RefAccount.Settings.FortressAttacksOnlyIfWorth) {
            (CostType costType, FortressItemType itemType, int minResourcePercentage)[] resourcesToCheck = [
                (CostType.Wood, FortressItemType.Wood, Settings.FortressAttacksMinResourcesWood),
                (CostType.Stone, FortressItemType.Stone, Settings.FortressAttacksMinResourcesStone)
            ];

            // Rejects when the soldiers' training cost in wood or stone is above the loot of that
            // resource, e.g. 30 soldiers at 50 wood each is 1500 against a loot of 1200.
            if (resourcesToCheck.Any(a => (long)attemptingSoldiers * Soldiers.TrainingCosts[a.costType] > loot[a.costType])) {
                return null;
            }

            // Compares each configured percentage as a fraction with the loot as a fraction of
            // MaxSave, e.g. 20 against 3000 / 10000 = 0.3 passes, while 40 returns null.
            if (RefAccount.Settings.FortressAttacksMinResourcesEnable
                && resourcesToCheck.Any(a =>
                    a.minResourcePercentage / 100d > (double)loot[a.costType] / Fortress.Resources[a.itemType].MaxSave)) {
                return null;
            }
        }

        // Share of the own maximum, rounded up: 30 of 120 gives 25, and anything over 100 cannot
        // be sent.
        var attackPercent = (int)Math.Ceiling((float)attemptingSoldiers / Soldiers.MaxCount * 100d);
        if (attackPercent > 100) {
            return null;
        }

        // An opponent with mages but no archers is rejected.
        if (opponent is { FortressEnemyHasArchers: false, FortressEnemyHasMages: true, }) {
            return null;
        }

        if (attackPercent > Settings.FortressAttacksMaxSoldiers) {
            return null;
        }

        return attemptingSoldiers;
    }

    /// <summary>
    /// Decides from fortress levels whether the opponent may be attacked; with both level options
    /// off, any opponent passes.
    /// </summary>
    private bool HasValidFortress(OtherPlayer opponent) {
        if (!RefAccount.Settings.FortressAttackOnlyAttackHigher &&
            !RefAccount.Settings.FortressAttackMaxLowerDiffEnabled) {
            return true;
        }

        // A full barracks that could still train more bypasses the level checks.
        if (Soldiers.Count == Soldiers.MaxCount && Soldiers.TrainingPossible()) {
            return true;
        }

        if (opponent.FortressBuildings == null) {
            LogError(opponent.Name + "'s buildings is null");
            return false;
        }

        if (opponent.FortressBuildings.Count == 0) {
            LogError(opponent.Name + "'s fortress has no buildings");
            return false;
        }

        var hisFortressLevel = opponent.FortressBuildings[FortressBuildingType.Fortress].Level;
        var myFortressLevel = Fortress.Buildings[FortressBuildingType.Fortress].Level;

        if (RefAccount.Settings.FortressAttackOnlyAttackHigher && hisFortressLevel > myFortressLevel) {
            return true;
        }

        // Example: own level 10, opponent 8, allowed difference 2 gives 8 + 2 >= 10, so it passes.
        if (RefAccount.Settings.FortressAttackMaxLowerDiffEnabled &&
            hisFortressLevel + Settings.FortressAttackMaxLowerDiff >= myFortressLevel) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Keeps the gathering timer in line with the settings: stopped when gathering is off or in
    /// quiet hours, started from level 25, and restarted when its interval exceeds the configured
    /// time plus at least 1 ms.
    /// </summary>
    public void CheckTimerStatusForResourceGathering() {
        var timers = RefAccount.AccountTimers;
        if (Settings.GatherFortressItems == FortressItemType.None || isNowNoFortressTime()) {
            AccountTimers.StopTimer(timers.FortressTimer);
            return;
        }

        if (!timers.FortressTimer.Enabled && RefAccount.Level >= 25) {
            timers.StartTimer(timers.FortressTimer, triggerImmediately: true, RefAccount.Settings.GatherFortressTime.TotalMilliseconds);
            return;
        }

        if (!timers.FortressTimer.Enabled) {
            return;
        }

        if (timers.FortressTimer.Interval > RefAccount.Settings.GatherFortressTime.TotalMilliseconds + Math.Max(GlobalSettings.Settings.MinWaitTime, 1)) {
            AccountTimers.StopTimer(timers.FortressTimer);
            timers.StartTimer(timers.FortressTimer, triggerImmediately: true, RefAccount.Settings.GatherFortressTime.TotalMilliseconds);
        }
    }

    /// <summary>
    /// Upgrades the enabled unit types, lowest level first, and stops at the first failed upgrade;
    /// nothing is done while the forge itself is being expanded.
    /// </summary>
    public void doUnitUpgrade() {
        if (Fortress.ExpandBuilding == FortressBuildingType.Forge) {
            return;
        }

        // Where runs lazily over the sorted list, so UpgradePossible for a later unit sees the
        // resources left after earlier upgrades.
        foreach (var unitType in Enum
                     .GetValues<FortressUnitType>()
                     .OrderBy(a => Fortress.Units[a].Level)
                     .Where(a => a switch {
                         FortressUnitType.Soldier => Settings.UpgradeFortressSoldier,
                         FortressUnitType.Magicians => Settings.UpgradeFortressMagician,
                         FortressUnitType.Archer => Settings.UpgradeFortressArcher,
                     } && Fortress.Units[a].UpgradePossible())) {
            if (!Fortress.Units[unitType].Upgrade()) {
                return;
            }
        }
    }

    /// <summary>
    /// Units whose building is not next in line are collected with their Train delegate and then
    /// filled up in ascending level order; the first failed training ends the loop.
    /// </summary>
    public void doUnitTraining() {
        var prioByLvl = new Dictionary<Func<int, bool>, FortressUnitType>();
        foreach (var fortressUnitType in new[] {
                     FortressUnitType.Magicians,
                     FortressUnitType.Archer,
                     FortressUnitType.Soldier
                 }) {
            (bool success, var training) = trainUnit(fortressUnitType);
            if (success) {
                prioByLvl.Add(training.Item1, training.Item2);
            }
        }

        // Each delegate is called with the free queue space read just before training, so queue
        // changes from earlier training are included.
        foreach ((var train, FortressUnitType unitType) in prioByLvl.OrderBy(t => Fortress.Units[t.Value].Level)) {
            int count = Fortress.Units[unitType].PossibleForQueue;
            if (!train(count)) {
                return;
            }
        }
    }

    /// <summary>
    /// True only when the setting allows this unit, its building is not being expanded, count plus
    /// queue is below MaxCount, and the whole free queue can be paid from saved resources.
    /// </summary>
    private bool TrainPossible(FortressUnitType unitType) {
        var doIWantToTrain = false;
        switch (unitType) {
            case FortressUnitType.Archer:
                doIWantToTrain = Settings.BuildFortressArcher;
                break;

            case FortressUnitType.Magicians:
                doIWantToTrain = Settings.BuildFortressMagicians;
                break;

            case FortressUnitType.Soldier:
                doIWantToTrain = Settings.BuildFortressSoldier;
                break;
        }

        var buildingType = FortressBuilding.getMatchingBuildType(unitType);

        return doIWantToTrain &&
               Fortress.ExpandBuilding != buildingType &&
               Fortress.Units[unitType].Count + Fortress.Units[unitType].InQueue <
               Fortress.Units[unitType].MaxCount &&
               Fortress.Units[unitType].TrainingPossible();
    }

    /// <summary>
    /// Returns true with the unit's Train delegate when the unit should be filled up later; when
    /// its building is the next upgrade, it trains only a limited batch here and returns false.
    /// </summary>
    private (bool, (Func<int, bool>, FortressUnitType)) trainUnit(FortressUnitType fortressUnitType) {
        var trainLater = false;
        (Func<int, bool>, FortressUnitType) training = (Fortress.Units[fortressUnitType].Train, fortressUnitType);

        if (!TrainPossible(fortressUnitType)) {
            return (trainLater, training);
        }

        var nextFortressBuildingType = Fortress.GetNextFortressBuilding()?.BuildingType;
        var matchingBuildType = FortressBuilding.getMatchingBuildType(fortressUnitType);
        if (nextFortressBuildingType == matchingBuildType && Settings.UpgradeFortressBuilding) {
            // Example: expansion ends in 95 minutes and 3 units are queued, giving 9 - 3 = 6,
            // capped by PossibleForQueue.
            var count = (int)((Fortress.ExpandFinish - DateTime.Now).TotalMinutes / 10) -
                        Fortress.Units[fortressUnitType].InQueue;
            if (count > Fortress.Units[fortressUnitType].PossibleForQueue) {
                count = Fortress.Units[fortressUnitType].PossibleForQueue;
            }

            if (count > 0) {
                Fortress.Units[fortressUnitType].Train(count);
            }
        }
        else {
            trainLater = true;
        }

        return (trainLater, training);
    }

    /// <summary>
    /// Used by getDesiredUpgradeBuilding to decide whether the group bonus building replaces the
    /// normal next building.
    /// </summary>
    private bool buildingGroupBonusCheck(FortressBuilding upgradeThis) {
        //buildings Fortress, Wooder and Stoner have to be at least level 1
        return Fortress.Buildings[FortressBuildingType.Fortress].Level > 0 &&
               Fortress.Buildings[FortressBuildingType.Wooder].Level > 0 &&
               Fortress.Buildings[FortressBuildingType.Stoner].Level > 0 &&
               //buildung group bonus has to be no maxed
               !Fortress.Buildings[FortressBuildingType.GroupBonus].isMaxLevel &&
               //Wood and Stone can be saved for building Group Bonus
               Fortress.Buildings[FortressBuildingType.GroupBonus].Costs[CostType.Wood] <
               Fortress.Resources[FortressItemType.Wood].MaxSave &&
               Fortress.Buildings[FortressBuildingType.GroupBonus].Costs[CostType.Stone] <
               Fortress.Resources[FortressItemType.Stone].MaxSave &&
               //no building to upgrade, or group bonus level must not be higher than the level of the building to upgrade
               (upgradeThis == null || !(Fortress.Buildings[FortressBuildingType.GroupBonus].Level > upgradeThis.Level));
    }

    /// <summary>
    /// Finishes a completed expansion first so the next target is chosen from current levels, then
    /// either saves money, gathers resources or levels up the chosen building.
    /// </summary>
    public void doBuildingUpgrade() {
        if (!Settings.UpgradeFortressBuilding) {
            return;
        }

        if (Fortress.ExpandFinishedAlready) {
            Fortress.Buildings[Fortress.ExpandBuilding].finishBuild(false);
        }

        var UpgradeThis = getDesiredUpgradeBuilding();
        if (UpgradeThis == null) {
            return;
        }

        var requirements = UpgradeThis.checkUpgradeRequirementsMet(true, true, true, true, true, false);
        // When gold is missing, the upgrade is handed to the money saver with the silver cost
        // divided by 100 and DoALevelUp as the action to run later, and nothing else happens now.
        if (Settings.SaveMoney && (requirements & BuildingUpgradeRequirements.GoldMissing) == BuildingUpgradeRequirements.GoldMissing) {
            RefAccount.Taskers.MoneySaver.saveMoney(UpgradeThis.Costs[CostType.Silver] / 100d,
                () => DoALevelUp.Invoke(UpgradeThis, Settings), RefAccount, this,
                string.Format(Resources.SaveMoneylevelUpgrade, UpgradeThis.Costs[CostType.Silver] / 100d, UpgradeThis.BuildingType));
            return;
        }

        // Missing wood or stone may still be covered by gathering, after which isUpgradable is
        // checked again.
        if ((requirements & BuildingUpgradeRequirements.ResourcesMissing) ==
            BuildingUpgradeRequirements.ResourcesMissing) {
            collectRessourceIfEnough(UpgradeThis);
        }

        if (UpgradeThis.isUpgradable(true, true, true, true, true, false)) {
            DoALevelUp.Invoke(UpgradeThis, Settings);
        }
    }

    /// <summary>
    /// Order of precedence: the next fortress building, then the group bonus if preferred and
    /// allowed, then the first entry of BuildingPriority, and finally any building the chosen one
    /// still depends on.
    /// </summary>
    private FortressBuilding getDesiredUpgradeBuilding() {
        var UpgradeThis = Fortress.GetNextFortressBuilding();
        if (Settings.PreferBuildingGroupBonus && buildingGroupBonusCheck(UpgradeThis)) {
            UpgradeThis = Fortress.Buildings[FortressBuildingType.GroupBonus];
        }

        if (Fortress.BuildingPriority != null && Fortress.BuildingPriority.Count > 0) {
            UpgradeThis = Fortress.Buildings[Fortress.BuildingPriority.First()];
        }

        if (UpgradeThis != null) {
            // Placeholder means no open dependency; any other type redirects the upgrade to that
            // building.
            if (UpgradeThis.chkRemainingBuildingDependency(UpgradeThis) != FortressBuildingType.Placeholder) {
                UpgradeThis =
                    Fortress.Buildings[UpgradeThis.chkRemainingBuildingDependency(UpgradeThis)];
            }
        }

        return UpgradeThis;
    }

    /// <summary>
    /// Collects the Ressource is enough of it is available
    /// </summary>
    /// <param name="UpgradeThis">The Building for which you want to collect your Ressources</param>
    private void collectRessourceIfEnough(FortressBuilding UpgradeThis) {
        var isWoodEnough = false;
        var isStoneEnough = false;
        var allEnough = true;

        var fortressItem = Fortress.Resources[FortressItemType.Stone];
        // Gatherable amount is the store, limited by the free saving space: MaxSave 1000, Saved
        // 800 and 500 in store give 200.
        var maxToBeGathered = (long)fortressItem.CurrentInStore > fortressItem.MaxSave - fortressItem.Saved ? fortressItem.MaxSave - fortressItem.Saved : (long)fortressItem.CurrentInStore;
        // With those numbers a stone cost of 900 fits in 800 + 200, so stone is gathered.
        if (UpgradeThis.Costs[CostType.Stone] > Fortress.Resources[FortressItemType.Stone].Saved + maxToBeGathered) {
            allEnough = false;
        }
        else {
            isStoneEnough = UpgradeThis.Costs[CostType.Stone] <= Fortress.Resources[FortressItemType.Stone].Saved + maxToBeGathered;
        }

        if (allEnough) {
            fortressItem = Fortress.Resources[FortressItemType.Wood];
            maxToBeGathered = (long)fortressItem.CurrentInStore > fortressItem.MaxSave - fortressItem.Saved ? fortressItem.MaxSave - fortressItem.Saved : (long)fortressItem.CurrentInStore;

            if (UpgradeThis.Costs[CostType.Wood] > Fortress.Resources[FortressItemType.Wood].Saved + maxToBeGathered) {
                allEnough = false;
            }
            else {
                //Collect if Wood is already enough or if wood will be enough after collection
                isWoodEnough = UpgradeThis.Costs[CostType.Wood] <= Fortress.Resources[FortressItemType.Wood].Saved + maxToBeGathered;
            }
        }

        // Nothing is gathered unless both resources can cover the cost after gathering.
        if (allEnough) {
            if (isWoodEnough) {
                Fortress.Resources[FortressItemType.Wood].Gather();
            }

            if (isStoneEnough) {
                Fortress.Resources[FortressItemType.Stone].Gather();
            }
        }
    }

    /// <summary>
    /// Gem searches need level 25, the option, a built gem mine, a started account and no sleep or
    /// quiet time.
    /// </summary>
    private bool gemSearchPreRequirements() {
        if (GlobalSettings.Settings.IsCurrentlySleepNightTime
            || RefAccount.Level < 25
            || !RefAccount.Settings.FortressSearchGems
            || RefAccount.Fortress.Buildings[FortressBuildingType.GemMine].Level <= 0
            || !RefAccount.IsStarted
            || RefAccount.Taskers.Fortress.isNowNoFortressTime()) {
            return false;
        }

        // Without the long guard, a running work of more than 6 hours blocks the search when the
        // hours part of the search time is above 2.
        if (!Settings.FortressSearchGemsLongGuard
            && RefAccount.CurrentAction == ActionType.Work
            && RefAccount.BusyUntil > DateTime.Now
            && RefAccount.WorkHours > 6
            && TimeSpan.FromSeconds(((FortressBuildingGemMine)RefAccount.Fortress.Buildings[FortressBuildingType.GemMine]).SearchCosts[CostType.Time]).Hours >
            2) {
            //exit doGemSearch if work is over 6h long and buildingTime is over 2h, to not let the gem Search run after a night work is finished
            return false;
        }

        return true;
    }

    /// <summary>
    /// Collects a finished search; otherwise a running search is skipped with the flag set when its
    /// time cost is below the configured skip time.
    /// </summary>
    private void gemFinishSearchifNeeded() {
        if (RefAccount.Fortress.GemSearchFinishedAlready) {
            ((FortressBuildingGemMine)RefAccount.Fortress.Buildings[FortressBuildingType.GemMine]).finishSearch(false);
        }
        else {
            if (RefAccount.Fortress.GemSearchRunning && Settings.FortressSearchGemsEnableSkip && TimeSpan.FromSeconds(((FortressBuildingGemMine)RefAccount.Fortress.Buildings[FortressBuildingType.GemMine]).SearchCosts[CostType.Time]) <
                Settings.FortressSearchGemsSkipAtTime) {
                ((FortressBuildingGemMine)RefAccount.Fortress.Buildings[FortressBuildingType.GemMine]).finishSearch(true);
            }
        }
    }

    /// <summary>
    /// Checks the preconditions, finishes or skips a running search, then starts a new one if none
    /// runs; a NotLoggedInException ends the call quietly.
    /// </summary>
    public void doGemSearch() {
        try {
            if (!gemSearchPreRequirements()) {
                return;
            }

            gemFinishSearchifNeeded();
            if (!RefAccount.Fortress.GemSearchRunning) {
                // A search starts when the mine is level 25 or more, upgrades are off, or the mine
                // is not the next building; otherwise it is withheld only when the expansion ends
                // before a search would, stone is short of the mine cost, wood after the search
                // still covers it, and the stone shortfall at PerHour arrives within 1.5 times the
                // search time.
                if (Fortress.Buildings[FortressBuildingType.GemMine].Level >= 25
                    || !RefAccount.Settings.UpgradeFortressBuilding
                    || RefAccount.Fortress.GetNextFortressBuilding() != RefAccount.Fortress.Buildings[FortressBuildingType.GemMine]
                    || !(RefAccount.Fortress.ExpandFinish < DateTime.Now.AddSeconds(((FortressBuildingGemMine)RefAccount.Fortress.Buildings[FortressBuildingType.GemMine]).SearchCosts[CostType.Time])
                        && ((FortressBuildingGemMine)RefAccount.Fortress.Buildings[FortressBuildingType.GemMine]).Costs[CostType.Stone] > RefAccount.Fortress.Resources[FortressItemType.Stone].InStore
                        && RefAccount.Fortress.Resources[FortressItemType.Wood].InStore - ((FortressBuildingGemMine)RefAccount.Fortress.Buildings[FortressBuildingType.GemMine]).SearchCosts[CostType.Wood] > ((FortressBuildingGemMine)RefAccount.Fortress.Buildings[FortressBuildingType.GemMine]).Costs[CostType.Wood]
                        && DateTime.Now.AddHours(((double)((FortressBuildingGemMine)RefAccount.Fortress.Buildings[FortressBuildingType.GemMine]).Costs[CostType.Stone] - (double)RefAccount.Fortress.Resources[FortressItemType.Stone].InStore) / RefAccount.Fortress.Resources[FortressItemType.Stone].PerHour) <
                        DateTime.Now.AddSeconds(((FortressBuildingGemMine)RefAccount.Fortress.Buildings[FortressBuildingType.GemMine]).SearchCosts[CostType.Time] * 1.5)
                       )
                   ) {
                    // After the pause the search state, mine level and isSearchPossible are read
                    // again before starting.
                    Thread.Sleep(4000);
                    if (!RefAccount.Fortress.GemSearchRunning && RefAccount.Fortress.Buildings[FortressBuildingType.GemMine].Level > 0 && ((FortressBuildingGemMine)RefAccount.Fortress.Buildings[FortressBuildingType.GemMine]).isSearchPossible(false)) {
                        ((FortressBuildingGemMine)RefAccount.Fortress.Buildings[FortressBuildingType.GemMine]).Search();
                    }
                }
            }
        } catch (NotLoggedInException) { }
    }

    /// <summary>
    /// The quiet window may cross midnight: start 22:00, end 06:00 and now 02:00 give now 26:00 and
    /// end 30:00, so it returns true, while 12:00 gives false.
    /// </summary>
    public bool isNowNoFortressTime() {
        if (GlobalSettings.Settings.IsCurrentlySleepNightTime) {
            return true;
        }

        var startTime = Settings.GatherStopFrom;
        var endTime = Settings.GatherStopUntil;
        var now = DateTime.Now.TimeOfDay;

        if (now < endTime && now < startTime) {
            now = now.Add(TimeSpan.FromDays(1));
        }

        if (startTime > endTime) {
            endTime = endTime.Add(TimeSpan.FromDays(1));
        }

        // now is between startTime and endTime
        return now >= startTime && now <= endTime;
    }

    public void removeBuildingFromCustomOrder() {
        removeBuildingFromCustomOrder(Settings);
    }

    /// <summary>
    /// Removes the head of the custom order; an empty list stays empty.
    /// </summary>
    public static void removeBuildingFromCustomOrder(Settings settings) {
        settings.FortressOrderPriority = settings.FortressOrderPriority.Skip(1).ToList();
    }
}
