/*
 * Maps character classes to their base class and to fixed combat numbers for each class: life and
 * weapon multipliers, armor factor, damage reduction cap, and a damage factor that depends on the
 * opponent for some classes. Only MainAttribute has a discard arm at the top level, so a class
 * value missing from the other switches throws SwitchExpressionException at runtime.
 */
namespace TorleLix.Common;

public static class ClassTypeExtension
{
    /// <summary>
    /// Folds each class onto Warrior, Scout or Mage; All stays All.
    /// </summary>
    public static ClassType MainClassType(this ClassType type) => type switch
    {
        ClassType.Warrior or ClassType.WarMage or ClassType.Berserker or ClassType.Paladin => ClassType.Warrior,
        ClassType.Scout or ClassType.Assassin or ClassType.DemonHunter or ClassType.PlagueDoctor => ClassType.Scout,
        ClassType.Mage or ClassType.Druid or ClassType.Bard or ClassType.Necromancer => ClassType.Mage,
        ClassType.All => ClassType.All
    };

    public static int LifeMultiplier(this ClassType type) => type switch
    {
        ClassType.Paladin => 6,
        ClassType.Warrior or ClassType.WarMage or ClassType.Druid => 5,
        ClassType.Berserker or ClassType.Scout or ClassType.PlagueDoctor or ClassType.DemonHunter or ClassType.Assassin or ClassType.Necromancer => 4,
        ClassType.Mage or ClassType.Bard => 2,
        ClassType.All => 1
    };

    public static double WeaponMultiplier(this ClassType type) => type switch
    {
        ClassType.Warrior or ClassType.Assassin or ClassType.WarMage or ClassType.Berserker or ClassType.Paladin or ClassType.PlagueDoctor => 2,
        ClassType.Scout => 2.5,
        ClassType.Mage or ClassType.DemonHunter or ClassType.Druid or ClassType.Bard or ClassType.Necromancer => 4.5,
        ClassType.All => 0
    };

    /// <summary>
    /// Only the three base classes are matched by name. Every other class, including All, gets
    /// Strength.
    /// </summary>
    public static Skilltype MainAttribute(this ClassType type) => type switch
    {
        ClassType.Warrior => Skilltype.Strength,
        ClassType.Mage => Skilltype.Intelligence,
        ClassType.Scout => Skilltype.Dexterity,
        _ => Skilltype.Strength
    };

    /// <summary>
    /// All gives null. Every other class maps to the ExcludeClass member of the same name.
    /// </summary>
    public static ExcludeClass? AsExludeClass(this ClassType type) => type switch
    {
        ClassType.All => null,
        ClassType.Warrior => ExcludeClass.Warrior,
        ClassType.Mage => ExcludeClass.Mage,
        ClassType.Scout => ExcludeClass.Scout,
        ClassType.Assassin => ExcludeClass.Assassin,
        ClassType.WarMage => ExcludeClass.WarMage,
        ClassType.Berserker => ExcludeClass.Berserker,
        ClassType.DemonHunter => ExcludeClass.DemonHunter,
        ClassType.Druid => ExcludeClass.Druid,
        ClassType.Bard => ExcludeClass.Bard,
        ClassType.Necromancer => ExcludeClass.Necromancer,
        ClassType.Paladin => ExcludeClass.Paladin,
        ClassType.PlagueDoctor => ExcludeClass.PlagueDoctor
    };

    public static double ArmorFactor(this ClassType type) => type switch
    {
        ClassType.Berserker => 0.50,
        ClassType.Warrior or ClassType.Mage or ClassType.Scout or ClassType.Assassin or ClassType.DemonHunter or ClassType.Druid or ClassType.Paladin => 1.00,
        ClassType.Bard or ClassType.Necromancer => 2.00,
        ClassType.PlagueDoctor => 2.50,
        ClassType.WarMage => 5.00,
        ClassType.All => 0.00
    };

    public static double MaxDamageReduction(this ClassType type) => type switch
    {
        ClassType.Warrior or ClassType.WarMage or ClassType.DemonHunter or ClassType.Bard => 0.50,
        ClassType.Paladin => 0.45,
        ClassType.Scout or ClassType.Assassin or ClassType.Berserker or ClassType.Druid or ClassType.PlagueDoctor => 0.25,
        ClassType.Necromancer => 0.20,
        ClassType.Mage => 0.10,
        ClassType.All => 0.00
    };

    /// <summary>
    /// The opponent's class matters only for Druid and Necromancer. For example, Druid gives 0.66
    /// against Mage, 0.48 against DemonHunter and 0.33 against anything else.
    /// </summary>
    public static double DamageFactor(this ClassType type, ClassType against) => type switch
    {
        ClassType.Druid => against switch
        {
            ClassType.DemonHunter => 0.48,
            ClassType.Mage => 0.66,
            _ => 0.33,
        },
        ClassType.Necromancer => against switch
        {
            ClassType.DemonHunter => 0.66,
            _ => 0.56
        },
        ClassType.Assassin => 0.625,
        ClassType.Paladin => 0.83,
        ClassType.Warrior or ClassType.Mage or ClassType.Scout or ClassType.WarMage or ClassType.DemonHunter => 1.00,
        ClassType.Bard => 1.125,
        ClassType.Berserker or ClassType.PlagueDoctor => 1.25,
        ClassType.All => 0.00,
    };

}
