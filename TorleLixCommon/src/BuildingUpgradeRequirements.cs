/*
 * Why a fortress building can't be upgraded now; None means it can. One bit each, because callers
 * test single reasons with a mask.
 */
namespace TorleLix.Common;

[Flags]
public enum BuildingUpgradeRequirements
{
    None = 0,
    BuildDependenciesNotMet = 1 << 0,
    BuildingIsMaxLevel = 1 << 1,
    BuildingBusy = 1 << 2,
    AnotherBuildInProgress = 1 << 3,
    ResourcesMissing = 1 << 4,
    ResourceStoresNotBigEnough = 1 << 5,
    GoldMissing = 1 << 6
}
