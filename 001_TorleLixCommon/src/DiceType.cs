/*
 * Faces of the dice game. None (0) is no die. RollAgain to FiveHourglass are the faces of the
 * current game, valued with the server's face codes (DiceGame casts them); RollAgain is also what
 * the bot sends for a die it wants rolled again. ExperienceBonus to GoldPayout are the prizes of
 * the older dice game that the priority setting still names; the server sends none of them.
 */
namespace TorleLix.Common;

public enum DiceType
{
    None = 0,
    RollAgain = 1,
    Gold = 2,
    Stone = 3,
    Wood = 4,
    Souls = 5,
    Splinter = 6,
    Hourglass = 7,
    FiveHourglass = 8,
    ExperienceBonus = 101,
    UnfinishedQuestTime = 102,
    MushroomsPayout = 103,
    HourGlass = 104,
    MissingAttributes = 105,
    InstantSkill = 106,
    GoldPayout = 107
}
