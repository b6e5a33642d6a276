/*
 * Faces of the dice game. None (0) is no die. RollAgain to FiveHourglass are the faces of the
 * current game, valued with the server's face codes (DiceGame casts them); RollAgain is also what
 * the bot sends for a die it wants rolled again. ExperienceBonus to GoldPayout, the names of the
 * priority setting's default list, are other names of the seven prize faces: GoldPayout the gold,
 * HourGlass the hourglass, UnfinishedQuestTime the five hourglasses, and the others in turn
 * stone, wood, souls and splinter.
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
    ExperienceBonus = Stone,
    UnfinishedQuestTime = FiveHourglass,
    MushroomsPayout = Wood,
    HourGlass = Hourglass,
    MissingAttributes = Souls,
    InstantSkill = Splinter,
    GoldPayout = Gold
}
