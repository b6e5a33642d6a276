/*
 * Kind of an item. Server item records carry it as the low byte of their first field, so the values
 * up to 20 are the server type codes (0 = empty slot, 8 to 11 fit every class). The kinds the bot
 * re-labels itself (resources, toilet keys, grails, epic item bags, unknown records) lie above the
 * byte range so that they never meet a server code.
 */
namespace TorleLix.Common;

public enum ItemType
{
    None = 0,
    Weapon = 1,
    Shield = 2,
    Torso = 3,
    Shoes = 4,
    Hand = 5,
    Helmet = 6,
    Belt = 7,
    Amulet = 8,
    Ring = 9,
    Talisman = 10,
    Dungeonkey = 11,
    Potion = 12,
    Scrapbook = 13,
    Shard = 14,
    Gem = 15,
    PetItem = 16,
    QuickSandGlass = 17,
    HeartOfDarkness = 18,
    WheelOfFortuneV2 = 19,
    Mannequin = 20,
    Resource = 256,
    ToiletKey = 257,
    Gral = 258,
    EpicItemBag = 259,
    Unknown = 260
}
