/*
 * An underworld building type shown by its localized name (the enum name when no resource exists);
 * one entry of the underworld build order. Converts both ways with UnderworldBuildingType.
 */
namespace TorleLix.Common;

public class LocalizedUnderworldBuildingType : BaseClass
{
    public UnderworldBuildingType BuildingType { get; private set; }

    public LocalizedUnderworldBuildingType(UnderworldBuildingType buildingType) : base(nameof(LocalizedUnderworldBuildingType))
    {
        this.BuildingType = buildingType;
    }

    public static explicit operator LocalizedUnderworldBuildingType(UnderworldBuildingType buildingType) => new(buildingType);

    public static explicit operator UnderworldBuildingType(LocalizedUnderworldBuildingType localized) => localized.BuildingType;

    public override string ToString() => this.BuildingType.ToLocalizedString();
}
