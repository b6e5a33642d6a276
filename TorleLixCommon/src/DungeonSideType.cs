/*
 * World a dungeon belongs to: the light world, the shadow world, or neither (tower, portal, pets).
 */
namespace TorleLix.Common;

public enum DungeonSideType
{
    None,
    Light,
    Shadow
}
