/*
 * Kind of hit Battle works out: the main weapon, an assassin's offhand, a druid's swoop or a
 * necromancer's minion.
 */
namespace TorleLix.Common;

public enum AttackType
{
    Weapon,
    Offhand,
    Swoop,
    Minion
}
