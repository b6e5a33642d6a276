/*
 * Something an expedition shows: a target to collect, the things that lead to a target, the
 * bounties for a target, keys and suitcases. Valued with the server's numbers.
 * ExpeditionThingExtensions knows which things lead to which target.
 */
namespace TorleLix.Common;

public enum ExpeditionThing
{
    Unknown = 0,
    ToiletPaper = 11,
    Bait = 21,
    Dragon = 22,
    CampFire = 31,
    Phoenix = 32,
    BurntCampfire = 33,
    UnicornHorn = 41,
    Donkey = 42,
    Rainbow = 43,
    Unicorn = 44,
    CupCake = 51,
    Cake = 61,
    SmallHurdle = 71,
    BigHurdle = 72,
    WinnersPodium = 73,
    Socks = 81,
    ClothPile = 82,
    RevealingCouple = 83,
    SwordInStone = 91,
    BentSword = 92,
    BrokenSword = 93,
    Well = 101,
    Girl = 102,
    Balloons = 103,
    Prince = 111,
    RoyalFrog = 112,
    Hand = 121,
    Feet = 122,
    Body = 123,
    Klaus = 124,
    Key = 131,
    Suitcase = 132,
    ToiletPaperBounty = 1001,
    DragonBounty = 1002,
    BurntCampfireBounty = 1003,
    UnicornBounty = 1004,
    WinnersPodiumBounty = 1007,
    RevealingCoupleBounty = 1008,
    BrokenSwordBounty = 1009,
    BalloonsBounty = 1010,
    RoyalFrogBounty = 1011,
    KlausBounty = 1012
}
