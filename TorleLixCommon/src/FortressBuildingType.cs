/*
 * Fortress buildings, valued with the server's building ids (1 = fortress ... 12 = wall): a
 * building's level sits at 523 + id in the player save and the server names the building being
 * expanded by this id. None, NotBuilding and Placeholder all mean "no building" (no expansion
 * running, no open dependency) and share 0. GemSearch is the gem-search slot after the wall in the
 * price list; the group bonus has its own level entry.
 */
namespace TorleLix.Common;

public enum FortressBuildingType
{
    None = 0,
    NotBuilding = None,
    Placeholder = None,
    Fortress = 1,
    Worker = 2,
    Wooder = 3,
    Stoner = 4,
    GemMine = 5,
    Academy = 6,
    Guild = 7,
    Barracks = 8,
    MagicTower = 9,
    Treasury = 10,
    Forge = 11,
    Wall = 12,
    GemSearch = 13,
    GroupBonus = 14
}
