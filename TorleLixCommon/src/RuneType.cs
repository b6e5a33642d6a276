/*
 * Rune bonuses an item can carry. The values are the attribute kinds of the server's item record
 * (fields 7 to 9), which Item.SetAttribute casts directly; kinds 0 to 6 and 21 to 23 are plain
 * attributes and never runes.
 */
namespace TorleLix.Common;

public enum RuneType
{
    QuestGold = 31,
    EpicChance = 32,
    ItemQuality = 33,
    QuestXP = 34,
    ExtraHitPoints = 35,
    FireResistance = 36,
    ColdResistence = 37,
    LightningResistance = 38,
    TotalResistence = 39,
    FireDamage = 40,
    ColdDamage = 41,
    LightningDamage = 42
}
