/*
 * The underworld of one account: whether it is open, its buildings, the resources waiting in its
 * stores and the running expansion. Account applies the server's "underworld" part through
 * Update: unlocked(1|0)/expandBuilding/expandEnd/storeTime/goldPitLevel/goldInStore/
 * goldStoreSize/goldPerHour, with building and item types as their enum numbers and times as
 * server unix seconds (0 = none).
 */
namespace TorleLix.Common;

public class Underworld
{
    public Underworld(Account account)
    {
        Account = account;
        Buildings = new Dictionary<UnderworldBuildingType, UnderworldBuilding>
        {
            [UnderworldBuildingType.GoldPit] = new(this, UnderworldBuildingType.GoldPit, UnderworldItemType.Gold)
        };
        Resources = new Dictionary<UnderworldItemType, UnderworldResource>
        {
            [UnderworldItemType.Gold] = new(this, UnderworldItemType.Gold)
        };
    }

    public Account Account { get; }

    public bool IsEnabled { get; private set; }

    public Dictionary<UnderworldBuildingType, UnderworldBuilding> Buildings { get; }

    public Dictionary<UnderworldItemType, UnderworldResource> Resources { get; }

    /// <summary>
    /// The building being expanded; None when no expansion runs.
    /// </summary>
    public UnderworldBuildingType ExpandBuilding { get; private set; }

    public DateTime ExpandFinish { get; private set; }

    /// <summary>
    /// An expansion runs and its time is over, so it only needs finishing.
    /// </summary>
    public bool ExpandFinishedAlready => ExpandBuilding != UnderworldBuildingType.None && ExpandFinish <= DateTime.Now;

    /// <summary>
    /// Local time at which the stores held the amounts last read.
    /// </summary>
    public DateTime StoreTime { get; private set; }

    public void Update(string raw)
    {
        var data = SFTools.MakeList(raw);
        if (data.Count < 8)
        {
            throw new FormatException($"The underworld part has {data.Count} values, 8 expected");
        }

        IsEnabled = data[0] == "1";
        ExpandBuilding = (UnderworldBuildingType)SFTools.ConvertToInt32(data[1]);
        ExpandFinish = Account.Server.GetLocalTime(SFTools.ConvertToInt64(data[2]));
        StoreTime = Account.Server.GetLocalTime(SFTools.ConvertToInt64(data[3]));
        Buildings[UnderworldBuildingType.GoldPit].Level = SFTools.ConvertToInt32(data[4]);
        var gold = Resources[UnderworldItemType.Gold];
        gold.InStore = SFTools.ConvertToInt64(data[5]);
        gold.MaxInStore = SFTools.ConvertToInt64(data[6]);
        gold.PerHour = SFTools.ConvertToInt64(data[7]);
    }
}
