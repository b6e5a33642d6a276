/*
 * Keeps a client-side picture of the player's fortress, filled from server strings and lists. It
 * reads building and unit prices, unit levels and a large status list into shared building, unit
 * and resource dictionaries. The constructor builds those dictionaries once, and the update
 * methods only overwrite their entries. The upgrade picker, skip-cost estimate and finish checks
 * then read that state, while attacks and rerolls send commands and log the outcome.
 * Property-change notifications go to the owning account only when a displayed value actually
 * changes.
 */
namespace TorleLix.Common;

public class Fortress : GameElement
{
    public int Level { get; private set; }

    public int RessourceTimeStamp { get; private set; }

    public int Honor { get; private set; }

    public int Rank { get; private set; }

    public DateTime ExpandBegan { get; private set; }

    public DateTime ExpandFinish { get; private set; }

    /// <summary>
    /// True only while an upgrade is recorded. It waits a random extra one to two minutes past the
    /// finish time, so an upgrade due at 12:00 counts as done somewhere between 12:01 and 12:02.
    /// </summary>
    public bool ExpandFinishedAlready => ExpandBuilding != FortressBuildingType.NotBuilding &&
                                         ExpandFinish.AddMinutes(Random.Shared.NextDouble() + 1) < DateTime.Now;

    public DateTime GemSearchBegan { get; private set; }

    public DateTime GemSearchFinish { get; private set; }

    /// <summary>
    /// A nonzero GemStoneIndex marks a running search, so both this property and GemSearchRunning
    /// depend on update having read that index.
    /// </summary>
    public bool GemSearchFinishedAlready => GemStoneIndex != 0 && GemSearchFinish < DateTime.Now;

    public bool GemSearchRunning => GemStoneIndex != 0;

    public int GemStoneIndex { get; private set; }

    public FortressBuildingType ExpandBuilding { get; private set; }

    public int FortressNextEnemyID { get; private set; }

    public DateTime FortressNextFreeEnemyDate { get; private set; }

    public List<FortressBuildingType> BuildingPriority { get; set; } = [];

    public Dictionary<FortressItemType, FortressItem> Resources { get; private set; }

    public Dictionary<FortressBuildingType, FortressBuilding> Buildings { get; private set; }

    public Dictionary<FortressUnitType, FortressUnit> Units { get; private set; }

    public static Dictionary<FortressBuildingType, FortressBuilding> MakeDefaultBuildings(Fortress f)
    {
        // Builds one entry per building type except NotBuilding. The academy, wood and stone
        // buildings are tied to the resource they produce. GemMine gets its own subclass so
        // UpdateBuildingPrices can later store search costs on it. Every other building gets
        // FortressItemType.None.
        return Enum.GetValues<FortressBuildingType>().Where(b => b != FortressBuildingType.NotBuilding)
            .ToDictionary(b => b,
                b => b switch
                {
                    FortressBuildingType.Academy => new FortressBuilding(b, f, FortressItemType.Experience),
                    FortressBuildingType.Wooder => new FortressBuilding(b, f, FortressItemType.Wood),
                    FortressBuildingType.Stoner => new FortressBuilding(b, f, FortressItemType.Stone),
                    _ => b == FortressBuildingType.GemMine ? new FortressBuildingGemMine(f)
                        : new FortressBuilding(b, f, FortressItemType.None)
                });
    }

    public Fortress(Account acc) : base("Fortress", acc)
    {
        // Buildings must exist before update or any price method runs, because those methods index
        // the dictionaries without checking for missing keys.
        Buildings = MakeDefaultBuildings(this);
        Units = Enum.GetValues<FortressUnitType>()
            .ToDictionary(u => u, u => new FortressUnit(u, this));
        // Resources skip None, matching the loop in update that also skips None.
        Resources = Enum.GetValues<FortressItemType>().Where(i => i != FortressItemType.None)
            .ToDictionary(i => i, i => new FortressItem(i, this));
    }

    private static Dictionary<CostType, int> GetPrices(List<string> data)
    {
        // Reads the first four entries as time, silver, wood and stone. An unreadable time becomes
        // 0, but the other three use int.Parse and throw on bad text. Callers pass lists that
        // start at offsets in steps of four, so the entry at offset 8 has its silver at index 9.
        return new Dictionary<CostType, int>
        {
            [CostType.Time] = int.TryParse(data[0], out var time) ? time : 0,
            [CostType.Silver] = int.Parse(data[1]),
            [CostType.Wood] = int.Parse(data[2]),
            [CostType.Stone] = int.Parse(data[3])
        };
    }

    public void UpdateGroupBonusPrices(string fortressGroupPrice)
    {
        var values = fortressGroupPrice.MakeList();
        Buildings[FortressBuildingType.GroupBonus].Costs = GetPrices(values);
    }

    public void UpdateUnitPrice(string unitprice)
    {
        var values = unitprice.MakeList();
        Units[FortressUnitType.Soldier].TrainingCosts = GetPrices(values);
        // Each unit's prices sit four entries after the previous unit's, so magicians start at 4
        // and archers at 8.
        Units[FortressUnitType.Magicians].TrainingCosts = GetPrices(values.Slice(4, values.Count - 4));
        Units[FortressUnitType.Archer].TrainingCosts = GetPrices(values.Slice(8, values.Count - 8));

        // The soldier's training time is replaced by the sum of the magician and archer times. For
        // example, 120 and 180 seconds give 300.
        Units[FortressUnitType.Soldier].TrainingCosts[CostType.Time] =
            Units[FortressUnitType.Magicians].TrainingCosts[CostType.Time] +
            Units[FortressUnitType.Archer].TrainingCosts[CostType.Time];
    }

    public void UpdateUnitUpgradePrice(string raw)
    {
        var values = raw.MakeList();

        // Upgrade prices come in groups of three: next level, wood, stone. There is no time or
        // silver field, so the unit offsets step by 3.
        Dictionary<CostType, int> GetUpgradePrices(List<string> data)
        {
            return new Dictionary<CostType, int>
            {
                [CostType.NextLevel] = int.Parse(data[0]),
                [CostType.Wood] = int.Parse(data[1]),
                [CostType.Stone] = int.Parse(data[2])
            };
        }

        Units[FortressUnitType.Soldier].UpgradeCosts = GetUpgradePrices(values.Slice(0, values.Count));
        Units[FortressUnitType.Magicians].UpgradeCosts = GetUpgradePrices(values.Slice(3, values.Count - 3));
        Units[FortressUnitType.Archer].UpgradeCosts = GetUpgradePrices(values.Slice(6, values.Count - 6));
    }

    public void UpdateUnitLevels(string raw)
    {
        var values = raw.MakeList();

        // The levels start at index 1, and index 0 is not read.
        Units[FortressUnitType.Soldier].Level = int.Parse(values[1]);
        Units[FortressUnitType.Magicians].Level = int.Parse(values[2]);
        Units[FortressUnitType.Archer].Level = int.Parse(values[3]);
    }

    public void UpdateBuildingPrices(string raw)
    {
        var values = raw.MakeList();

        var fortressPrices = GetPrices(values.Slice(0, values.Count));
        var workerPrices = GetPrices(values.Slice(4, values.Count - 4));
        // The fortress entry takes the worker's time value, so the fortress and the worker always
        // report the same build time.
        fortressPrices[CostType.Time] = workerPrices[CostType.Time];

        Buildings[FortressBuildingType.Fortress].Costs = fortressPrices;
        Buildings[FortressBuildingType.Worker].Costs = workerPrices;
        Buildings[FortressBuildingType.Wooder].Costs = GetPrices(values.Slice(8, values.Count - 8));
        Buildings[FortressBuildingType.Stoner].Costs = GetPrices(values.Slice(12, values.Count - 12));
        Buildings[FortressBuildingType.GemMine].Costs = GetPrices(values.Slice(16, values.Count - 16));
        Buildings[FortressBuildingType.Academy].Costs = GetPrices(values.Slice(20, values.Count - 20));
        Buildings[FortressBuildingType.Guild].Costs = GetPrices(values.Slice(24, values.Count - 24));
        Buildings[FortressBuildingType.Barracks].Costs = GetPrices(values.Slice(28, values.Count - 28));
        Buildings[FortressBuildingType.MagicTower].Costs = GetPrices(values.Slice(32, values.Count - 32));
        Buildings[FortressBuildingType.Treasury].Costs = GetPrices(values.Slice(36, values.Count - 36));
        Buildings[FortressBuildingType.Forge].Costs = GetPrices(values.Slice(40, values.Count - 40));
        Buildings[FortressBuildingType.Wall].Costs = GetPrices(values.Slice(44, values.Count - 44));
        ((FortressBuildingGemMine)Buildings[FortressBuildingType.GemMine]).SearchCosts =
            GetPrices(values.Slice(48, values.Count - 48));
    }

    public void update(List<string> data)
    {
        // Below account level 25, or with no data, every fortress value keeps what it held before.
        if (Account.Level < 25 || data == null)
        {
            return;
        }

        foreach (var type in
                 Enum.GetValues<FortressBuildingType>().Where(b =>
                     b != FortressBuildingType.NotBuilding && b != FortressBuildingType.GroupBonus))
        {
            // Each building's level sits at 523 plus its numeric enum value. This ties the enum
            // values to the server list layout.
            Buildings[type].Level = int.Parse(data[Account.SaveFortressBuildings + (int)type]);
        }

        // The group bonus level comes from its own entry, not from the 523-based layout used by
        // the other buildings.
        Buildings[FortressBuildingType.GroupBonus].Level = int.Parse(data[Account.SaveFortressGroupBonus]);

        // Count and capacity are captured before overwriting, so the three checks below can raise
        // a change notification only for units whose pair really changed.
        var prevValues = Enum.GetValues<FortressUnitType>()
            .ToDictionary(a => a, a => (Units[a].Count, Units[a].MaxCount));

        var server = Account.Server;
        var soldier = Units[FortressUnitType.Soldier];
        var mage = Units[FortressUnitType.Magicians];
        var archer = Units[FortressUnitType.Archer];

        // Two values are packed in each of entries 547 to 549. LowerBits and UpperBits of one
        // entry feed two different fields.
        soldier.Count = data[Account.SaveFortressSoldiersMages].LowerBits();
        mage.Count = data[Account.SaveFortressSoldiersMages].UpperBits();
        archer.Count = data[Account.SaveFortressArchers].LowerBits();

        soldier.InQueue = data[548].UpperBits();
        mage.InQueue = data[549].LowerBits();
        archer.InQueue = data[549].UpperBits();

        foreach (var type in Enum.GetValues<FortressUnitType>())
        {
            // Unit start and finish times sit at 549 and 552 plus the unit's enum value. The
            // server converts them to local time.
            Units[type].ExpandBegan = server.GetLocalTime(long.Parse(data[(int)type + 549]));
            Units[type].ExpandFinish = server.GetLocalTime(long.Parse(data[(int)type + 552]));
        }

        // Capacity follows building level. For example, barracks level 10 gives 30 soldiers, magic
        // tower 10 gives 10 mages, and guild 10 gives 20 archers. The building levels set above
        // must be read first.
        soldier.MaxCount = Buildings[FortressBuildingType.Barracks].Level * 3;
        mage.MaxCount = Buildings[FortressBuildingType.MagicTower].Level;
        archer.MaxCount = Buildings[FortressBuildingType.Guild].Level * 2;

        if (prevValues[FortressUnitType.Soldier] != (soldier.Count, soldier.MaxCount))
        {
            Account.NotifyPropertyChanged(nameof(Account.SoldierCountString));
        }

        if (prevValues[FortressUnitType.Magicians] != (mage.Count, mage.MaxCount))
        {
            Account.NotifyPropertyChanged(nameof(Account.MageCountString));
        }

        if (prevValues[FortressUnitType.Archer] != (archer.Count, archer.MaxCount))
        {
            Account.NotifyPropertyChanged(nameof(Account.ArcherCountString));
        }

        foreach (var type in Enum.GetValues<FortressItemType>())
        {
            if (type == FortressItemType.None)
            {
                continue;
            }

            var res = Resources[type];
            // The offset is the item's position (wood 1, stone 2, experience 3) minus one, so wood
            // reads InStore from 562, MaxInStore from 565, and so on.
            var i = FortressItem.getIntFromEnum(type) - 1;
            res.InStore = long.Parse(data[562 + i]);
            res.MaxInStore = long.Parse(data[565 + i]);
            res.MaxSave = long.Parse(data[568 + i]);
            res.PerHour = int.Parse(data[574 + i]);
            // Experience is the only item without a next-level storage value.
            if (type != FortressItemType.Experience)
            {
                res.MaxSaveNext = long.Parse(data[583 + i]);
            }
        }

        RessourceTimeStamp = int.Parse(data[577]);

        var finishExpand = server.GetLocalTime(long.Parse(data[572]));
        // The comparison reads the old finish time, then assigns the new one inside the same
        // expression. The notification fires only on a real change, so the stored value is updated
        // either way.
        if (ExpandFinish != (ExpandFinish = finishExpand))
        {
            Account.NotifyPropertyChanged(nameof(Account.FortressBusyUntil));
        }

        var finishGemSearch = server.GetLocalTime(long.Parse(data[595]));
        if (GemSearchFinish != (GemSearchFinish = finishGemSearch))
        {
            // A changed gem search finish is announced under the stone-resources property name.
            Account.NotifyPropertyChanged(nameof(Account.FortressRessourcesStone));
        }

        ExpandBuilding = (FortressBuildingType)int.Parse(data[571]);
        ExpandBegan = server.GetLocalTime(long.Parse(data[573]));

        Level = int.Parse(data[581]);
        Honor = int.Parse(data[582]);
        Rank = int.Parse(data[583]);

        GemStoneIndex = int.Parse(data[594]);
        GemSearchBegan = Account.Server.GetLocalTime(long.Parse(data[596]));

        FortressNextEnemyID = int.Parse(data[587]);
        FortressNextFreeEnemyDate = Account.Server.GetLocalTime(long.Parse(data[586]));
    }

    /// <summary>
    /// possibleResources must contain Wood and Stone keys, or a win throws when building the log
    /// text. A null response produces no log beyond the start message.
    /// </summary>
    public void Attack(int attackingSoldiers, string opponentName, Dictionary<CostType, long> possibleResources)
    {
        Account.Log.writeLog(string.Format(TorleLix.Properties.Resources.FortressStartFight, opponentName, attackingSoldiers,
            Units[FortressUnitType.Soldier].Count), LogWeight.Info, LogSource.Fortress);
        var response = Account.Send(new FortressStartPlayerFightCommand(attackingSoldiers));
        var answer = response.getResponse<ArenaResponse>();
        if (answer != null && !response.IsError)
        {
            if (answer.Reward.Won)
            {
                Account.Log.writeLog(string.Format(
                    TorleLix.Properties.Resources.FortressAttackWon, opponentName, possibleResources[CostType.Wood].Pretty(),
                    possibleResources[CostType.Stone].Pretty()), LogWeight.Info, LogSource.Fortress);
            }
            else
            {
                Account.Log.writeLog(string.Format(TorleLix.Properties.Resources.FortressAttackLose, opponentName), LogWeight.Info, LogSource.Fortress);
            }
        }
        else if (answer != null && response.IsError)
        {
            Account.Log.writeLog("Error in FortressUnitAttack:" + response.ErrorString, LogWeight.Debug, LogSource.Fortress);
        }
    }

    public void RerollEnemy(bool overrideReroll)
    {
        Account.Log.writeLog(TorleLix.Properties.Resources.FortressRerollEnemy, LogWeight.Info, LogSource.Fortress);
        // The reroll is sent without reading the response.
        Account.Send(new FortressRerollEnemyCommand(overrideReroll, 0));
    }

    public FortressBuilding GetNextFortressBuilding()
    {
        // The gem mine may be upgraded only while no gem search runs, or once it has reached level
        // 25.
        var gemMineUpgradePossible = !Account.Fortress.GemSearchRunning ||
                                     Buildings[FortressBuildingType.GemMine].Level >= 25;
        // In custom mode, only buildings listed in FortressOrderPriority are candidates, and the
        // one earliest in that list wins. Building types are matched by casting to
        // LocalizedFortressBuildingType, which relies on both enums sharing numeric values.
        if (Account.Settings.FortressBuildingOrder == BuildingOrder.Custom)
        {
            var newBuilding = Buildings
                .Where(building =>
                {
                    // A non-empty BuildingPriority narrows the candidates to its last entry alone.
                    // If that building fails any later check, custom mode finds nothing.
                    if (BuildingPriority.Count > 0 &&
                        building.Key != BuildingPriority.Last())
                    {
                        return false;
                    }

                    if (
                        !building.Value.isUpgradable(false, true, true, false, false, false) ||
                        !Account.Settings.FortressOrderPriority.Contains(
                            (LocalizedFortressBuildingType)building.Key))
                    {
                        return false;
                    }

                    if (Account.Settings.IgnoreUnitBuildings && building.Value.IsUnitBuilding)
                    {
                        return false;
                    }

                    if (building.Value.BuildingType == FortressBuildingType.GroupBonus)
                    {
                        return false;
                    }

                    return building.Value.BuildingType != FortressBuildingType.GemMine || gemMineUpgradePossible;
                })
                .OrderBy(building =>
                    Account.Settings.FortressOrderPriority.IndexOf(
                        (LocalizedFortressBuildingType)building.Key))
                .Select(t => t.Value)
                .FirstOrDefault();
            if (newBuilding != null)
            {
                return newBuilding;
            }

            // When the custom list is used up and fallback is on, the setting is switched to Even
            // for good. Later calls then go straight to the even rules below. Without fallback
            // nothing is upgraded.
            if (Account.Settings.FortressCustomBuildingOrderFallback)
            {
                Account.Log.writeLog(TorleLix.Properties.Resources.CustomOrderFinished, LogWeight.Info, LogSource.Fortress);
                Account.Settings.FortressBuildingOrder = BuildingOrder.Even;
            }
            else
            {
                return null;
            }
        }

        // In both the even path and the custom fallback, the worker is upgraded first whenever it
        // lags behind the fortress level. This check uses the default isUpgradable overload rather
        // than the flag set used elsewhere.
        if (Buildings[FortressBuildingType.Worker].Level < Buildings[FortressBuildingType.Fortress].Level &&
            Buildings[FortressBuildingType.Worker].isUpgradable())
        {
            return Buildings[FortressBuildingType.Worker];
        }

        // Lowest level wins. Ties go to the cheaper silver price, and buildings without costs sort
        // last through int.MaxValue. The method returns null when nothing qualifies.
        return Buildings.Select(kv => kv.Value)
            .Where(building =>
            {
                if (building.BuildingType == FortressBuildingType.GroupBonus)
                {
                    return false;
                }

                if (!building.isUpgradable(false, true, true, false, false, false))
                {
                    return false;
                }

                // The pattern reads as the enum range from Guild to MagicTower, or Forge, because
                // "and" binds tighter than "or".
                if (Account.Settings.IgnoreUnitBuildings && building.BuildingType is >= FortressBuildingType.Guild and <= FortressBuildingType.MagicTower or FortressBuildingType.Forge)
                {
                    return false;
                }

                return building.BuildingType != FortressBuildingType.GemMine || gemMineUpgradePossible;
            })
            .OrderBy(t => t.Level)
            .ThenBy(t => t.Costs?[CostType.Silver] ?? int.MaxValue)
            .FirstOrDefault();
    }

    public int getCurrentSkipCost(FortressBuildingType buildingType)
    {
        double seconds;
        // Gem search and gem mine use the gem search timer, and every other type uses the
        // expansion timer.
        if (buildingType is FortressBuildingType.GemSearch or FortressBuildingType.GemMine)
        {
            seconds = GemSearchFinish.Subtract(DateTime.Now).TotalSeconds;
        }
        else
        {
            seconds = ExpandFinish.Subtract(DateTime.Now).TotalSeconds;
        }

        // An already finished or overdue timer returns its nonpositive second count unchanged, for
        // example -30 for 30 seconds overdue.
        if (seconds <= 0)
        {
            return (int)seconds;
        }

        // Otherwise each started block of 600 seconds counts as one, so 1500 seconds left gives 3.
        return (int)Math.Ceiling(seconds / 600);
    }
}
