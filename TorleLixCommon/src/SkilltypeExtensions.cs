/*
 * Maps an attribute to the potion type that raises it; endurance is raised by constitution
 * potions.
 */
namespace TorleLix.Common;

public static class SkilltypeExtensions
{
    public static PotionType GetPotionType(this Skilltype type) => type switch
    {
        Skilltype.Strength => PotionType.Strength,
        Skilltype.Dexterity => PotionType.Dexterity,
        Skilltype.Intelligence => PotionType.Intelligence,
        Skilltype.Endurance => PotionType.Constitution,
        Skilltype.Luck => PotionType.Luck,
        _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
    };
}
