/*
 * Enchantment of an item, one bit each so that the enchantments of all worn items can be combined
 * into one value. Item decodes the server codes (11, 31, ..., 101) into these members.
 */
namespace TorleLix.Common;

[Flags]
public enum Enchantment
{
    None = 0,
    SwordOfVengeance = 1 << 0,
    MariosBeard = 1 << 1,
    Boots36960Feet = 1 << 2,
    ShadowOfTheCowboy = 1 << 3,
    AdventurersArchaeologicalAura = 1 << 4,
    ThirstyWanderer = 1 << 5,
    UnholyAcquisitiveness = 1 << 6,
    GraveRobbersPrayer = 1 << 7,
    RobberBaronRitual = 1 << 8
}
