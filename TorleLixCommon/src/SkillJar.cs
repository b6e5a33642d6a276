/*
 * The five attribute values of a fighter as whole numbers, in the order strength, dexterity,
 * intelligence, endurance, luck. Skills is built from one jar of base values and one of bonus
 * values.
 */
namespace TorleLix.Common;

public readonly struct SkillJar
{
    public SkillJar(long strength, long dexterity, long intelligence, long endurance, long luck)
    {
        Strength = strength;
        Dexterity = dexterity;
        Intelligence = intelligence;
        Endurance = endurance;
        Luck = luck;
    }

    public long Strength { get; }
    public long Dexterity { get; }
    public long Intelligence { get; }
    public long Endurance { get; }
    public long Luck { get; }

    public static SkillJar Empty => default;

    /// <summary>
    /// Value of one attribute.
    /// </summary>
    public long this[Skilltype type] => type switch
    {
        Skilltype.Strength => Strength,
        Skilltype.Dexterity => Dexterity,
        Skilltype.Intelligence => Intelligence,
        Skilltype.Endurance => Endurance,
        Skilltype.Luck => Luck,
        _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
    };
}
