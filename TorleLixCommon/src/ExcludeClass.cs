/*
 * Set of character classes, one bit per class, as stored in the exclusion settings and tested
 * with HasFlag.
 */
namespace TorleLix.Common;

[Flags]
public enum ExcludeClass
{
    None = 0,
    Warrior = 1 << 0,
    Mage = 1 << 1,
    Scout = 1 << 2,
    Assassin = 1 << 3,
    WarMage = 1 << 4,
    Berserker = 1 << 5,
    DemonHunter = 1 << 6,
    Druid = 1 << 7,
    Bard = 1 << 8,
    Necromancer = 1 << 9,
    Paladin = 1 << 10,
    PlagueDoctor = 1 << 11
}
