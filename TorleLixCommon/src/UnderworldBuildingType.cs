/*
 * The buildings of an account's underworld; None marks no building (no expansion running, empty
 * build order).
 */
namespace TorleLix.Common;

public enum UnderworldBuildingType
{
    None,
    GoldPit
}
