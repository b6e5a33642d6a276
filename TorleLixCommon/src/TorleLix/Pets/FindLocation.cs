/*
 * Where a findable pet turns up: after a quest (the default), in one of the two shops, in the
 * toilet or in the gem mine.
 */
namespace TorleLix.Pets;

public enum FindLocation
{
    Quest,
    CharmStore,
    WeaponStore,
    Toilet,
    GemMine
}
