/*
 * The five attribute values as fractions or totals, in the order strength, dexterity,
 * intelligence, endurance, luck. Used both for potion and pet factors (0.25 = +25 %) and for the
 * attribute totals getAllSkills returns. The default value is all zero.
 */
namespace TorleLix.Common;

public readonly struct DSkillJar
{
    public DSkillJar(double strength, double dexterity, double intelligence, double endurance, double luck)
    {
        Strength = strength;
        Dexterity = dexterity;
        Intelligence = intelligence;
        Endurance = endurance;
        Luck = luck;
    }

    public double Strength { get; }
    public double Dexterity { get; }
    public double Intelligence { get; }
    public double Endurance { get; }
    public double Luck { get; }

    public static DSkillJar Empty => default;

    /// <summary>
    /// Truncates every value to a whole number.
    /// </summary>
    public static explicit operator SkillJar(DSkillJar jar) =>
        new((long)jar.Strength, (long)jar.Dexterity, (long)jar.Intelligence, (long)jar.Endurance, (long)jar.Luck);
}
