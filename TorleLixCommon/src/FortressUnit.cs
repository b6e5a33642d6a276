/*
 * Holds one fortress unit type's level, counts, queue and costs, checks whether training or
 * upgrading can be paid from saved resources, and sends the train and upgrade commands through the
 * owning fortress's account. Costs start at int.MaxValue and NextLevel at -1 until they are filled
 * in elsewhere.
 */
using Resources = TorleLix.Properties.Resources;

namespace TorleLix.Common;

public class FortressUnit {
    public FortressUnit(FortressUnitType type, Fortress fort) {
        rm = Resources.ResourceManager;
        Fortress = fort;
        UnitType = type;
        TrainingCosts = new Dictionary<CostType, int> {
            { CostType.Time, int.MaxValue },
            { CostType.Wood, int.MaxValue },
            { CostType.Stone, int.MaxValue },
            { CostType.Silver, int.MaxValue }
        };
        UpgradeCosts = new Dictionary<CostType, int> {
            { CostType.NextLevel, -1 },
            { CostType.Wood, int.MaxValue },
            { CostType.Stone, int.MaxValue }
        };
    }

    public Fortress Fortress { get; set; }
    public FortressUnitType UnitType { get; set; }
    public int Level { get; set; }
    public int Count { get; set; }
    public int MaxCount { get; set; }
    /// <summary>
    /// Free queue space, e.g. MaxCount 100, Count 70 and InQueue 10 give 20.
    /// </summary>
    public int PossibleForQueue => MaxCount - Count - InQueue;
    public int InQueue { get; set; }
    public DateTime ExpandBegan { get; set; }
    public DateTime ExpandFinish { get; set; }
    public Dictionary<CostType, int> TrainingCosts { get; set; }
    public Dictionary<CostType, int> UpgradeCosts { get; set; }

    private readonly System.Resources.ResourceManager rm;

    private static readonly int[] FortressForgeUnitLevel =
        [0, 28, 30, 35, 40, 45, 50, 55, 62, 70, 77, 85, 95, 105, 115, 125, 130, 135, 140, 145, 150];

    /// <summary>
    /// A count of -1 means the full free queue; both stone and wood must be covered by the saved
    /// amounts.
    /// </summary>
    public bool TrainingPossible(int count = -1) {
        if (count == -1) {
            count = PossibleForQueue;
        }

        return (long)TrainingCosts[CostType.Stone] * count <= Fortress.Resources[FortressItemType.Stone].Saved
               && (long)TrainingCosts[CostType.Wood] * count <= Fortress.Resources[FortressItemType.Wood].Saved;
    }

    /// <summary>
    /// Requires saved wood and stone for the upgrade and a unit level below the cap read from
    /// FortressForgeUnitLevel at the forge level.
    /// </summary>
    public bool UpgradePossible() {
        var isStoneEnough = UpgradeCosts[CostType.Stone] <= Fortress.Resources[FortressItemType.Stone].Saved;
        var isWoodEnough = UpgradeCosts[CostType.Wood] <= Fortress.Resources[FortressItemType.Wood].Saved;
        // Forge level 3 reads 35; any forge level of 21 or more uses the last entry, 150.
        var maxUnitLevel = Fortress.Buildings[FortressBuildingType.Forge].Level >= FortressForgeUnitLevel.Length
            ? FortressForgeUnitLevel[^1]
            : FortressForgeUnitLevel[Fortress.Buildings[FortressBuildingType.Forge].Level];
        var possibleToUpgradeToThisLevel = maxUnitLevel > Fortress.Units[this.UnitType].Level;

        return isWoodEnough
               && isStoneEnough
               && possibleToUpgradeToThisLevel;
    }

    /// <summary>
    /// The log line is written whether or not the command failed; only the return value shows the
    /// result.
    /// </summary>
    public virtual bool Train(int count = 1) {
        var res = Fortress.Account.Send(new FortressBuildUnitStartCommand(UnitType, count));
        Fortress.Account.Log.writeLog(string.Format(Resources.FortressTrainingUnits, rm.GetString("Fortress" + Enum.GetName(UnitType.GetType(), UnitType))), LogWeight.Info, LogSource.Fortress);
        return !res.IsError;
    }

    public virtual bool Upgrade() {
        var res = Fortress.Account.Send(new FortressUpgradeUnitCommand(UnitType));
        Fortress.Account.Log.writeLog(string.Format(Resources.FortressUpgradeUnit, rm.GetString("Fortress" + Enum.GetName(UnitType.GetType(), UnitType)), Level), LogWeight.Info, LogSource.Fortress);
        return !res.IsError;
    }

    /// <summary>
    /// Maps the training building to its unit type; any other building type throws
    /// ArgumentException.
    /// </summary>
    public static FortressUnitType getMatchingUnitType(FortressBuildingType fortressBuilding) {
        return fortressBuilding switch {
            FortressBuildingType.Guild => FortressUnitType.Archer,
            FortressBuildingType.MagicTower => FortressUnitType.Magicians,
            FortressBuildingType.Barracks => FortressUnitType.Soldier,
            _ => throw new ArgumentException($"{fortressBuilding} is no handled Buildingtype", nameof(fortressBuilding))
        };
    }
}
