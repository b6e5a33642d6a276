/*
 * Another character as the server shows it when looked up by name or id. Besides the character
 * block it carries what a fortress attack needs: the soldiers the server advises, the resources
 * an attack could win, the building levels and whether the fortress has archers and mages. The
 * save-list offsets are the ones listed in Account; the fortress values use the same fortress
 * block as the own save list.
 */
namespace TorleLix.Common;

public class OtherPlayer : Player
{
    public OtherPlayer(Server server, List<string> data) : base(server)
    {
        updatePlayer(data);

        SoldierAdvice = (int)SaveValue(data, Account.SaveSoldierAdvice, 0);
        PossibleResources = new Dictionary<CostType, long>
        {
            [CostType.Wood] = SaveValue(data, Account.SavePossibleWood, 0),
            [CostType.Stone] = SaveValue(data, Account.SavePossibleStone, 0),
            [CostType.Silver] = SaveValue(data, Account.SavePossibleSilver, 0),
        };

        // Without the fortress block the buildings stay unknown (null).
        if (data.Count > Account.SaveFortressGroupBonus)
        {
            var buildings = Fortress.MakeDefaultBuildings(null!);
            foreach (var (type, building) in buildings)
            {
                building.Level = type == FortressBuildingType.GroupBonus
                    ? (int)SaveValue(data, Account.SaveFortressGroupBonus, 0)
                    : (int)SaveValue(data, Account.SaveFortressBuildings + (int)type, 0);
            }

            FortressBuildings = buildings;
            FortressEnemyHasMages = SFTools.UpperBits(data[Account.SaveFortressSoldiersMages]) > 0;
            FortressEnemyHasArchers = SFTools.LowerBits(data[Account.SaveFortressArchers]) > 0;
        }
    }

    /// <summary>
    /// Number of soldiers the server advises for an attack on this fortress.
    /// </summary>
    public int SoldierAdvice { get; }

    /// <summary>
    /// Wood, stone and silver (in hundredths of gold) a won fortress attack would bring.
    /// </summary>
    public Dictionary<CostType, long> PossibleResources { get; }

    public Dictionary<FortressBuildingType, FortressBuilding>? FortressBuildings { get; }

    public bool FortressEnemyHasArchers { get; }

    public bool FortressEnemyHasMages { get; }
}
