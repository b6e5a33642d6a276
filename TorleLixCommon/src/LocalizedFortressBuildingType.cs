/*
 * A FortressBuildingType as it is shown and stored in the building order setting: converts to and
 * from FortressBuildingType, compares by the building, and prints the localized building name
 * (resource key "Fortress" + member name, the key itself when there is none).
 */
namespace TorleLix.Common;

public readonly record struct LocalizedFortressBuildingType(FortressBuildingType Type)
{
    public static explicit operator LocalizedFortressBuildingType(FortressBuildingType type) => new(type);

    public static explicit operator FortressBuildingType(LocalizedFortressBuildingType localized) => localized.Type;

    public override string ToString()
    {
        var key = "Fortress" + Type;
        return TorleLix.Properties.Resources.ResourceManager.GetString(key) ?? key;
    }
}
