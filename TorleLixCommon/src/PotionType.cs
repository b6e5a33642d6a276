/*
 * What a potion raises: one of the five attributes, or life (eternal life potion).
 */
namespace TorleLix.Common;

public enum PotionType
{
    Strength,
    Dexterity,
    Intelligence,
    Constitution,
    Luck,
    Eternal_Life
}
