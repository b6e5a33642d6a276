/*
 * One building of the underworld: its level, the resource it produces (None for none) and the
 * finishing of its expansion once the expansion time is over.
 */
namespace TorleLix.Common;

public class UnderworldBuilding(Underworld underworld, UnderworldBuildingType buildingType, UnderworldItemType itemType)
{
    public UnderworldBuildingType BuildingType { get; } = buildingType;

    public UnderworldItemType ItemType { get; } = itemType;

    public int Level { get; internal set; }

    public void finishBuild()
    {
        var account = underworld.Account;
        var response = account.SendRaw("UnderworldBuildFinish", ((int)BuildingType).ToString());
        if (response.IsError)
        {
            account.Log.writeLog($"Could not finish the underworld {BuildingType}: {response.ErrorString}", LogWeight.Warn, LogSource.Core);
            return;
        }

        account.Log.writeLog($"Underworld {BuildingType} expanded", LogWeight.Info, LogSource.Core);
    }
}
