/*
 * The three fortress unit types; the values place their training timers at 549 + value and
 * 552 + value in the player save.
 */
namespace TorleLix.Common;

public enum FortressUnitType
{
    Soldier = 1,
    Magicians = 2,
    Archer = 3
}
