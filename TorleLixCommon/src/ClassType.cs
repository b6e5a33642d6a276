/*
 * Character class, with the server's class codes as values (All = 0 fits every class). Member
 * names are also read from the dungeon and guild-raid data, so they must not change.
 */
namespace TorleLix.Common;

public enum ClassType
{
    All = 0,
    Warrior = 1,
    Mage = 2,
    Scout = 3,
    Assassin = 4,
    WarMage = 5,
    Berserker = 6,
    DemonHunter = 7,
    Druid = 8,
    Bard = 9,
    Necromancer = 10,
    Paladin = 11,
    PlagueDoctor = 12
}
