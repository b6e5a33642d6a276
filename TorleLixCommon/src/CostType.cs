/*
 * Parts of a fortress price: build time, silver (hundredths of gold), wood, stone, and for unit
 * upgrades the level the upgrade leads to.
 */
namespace TorleLix.Common;

public enum CostType
{
    Time,
    Silver,
    Wood,
    Stone,
    NextLevel
}
