/*
 * A fighter with fixed values taken once from an equippable fighter and recast as another class
 * (EquippableFighter.convertToClass). The attributes include the potion and pet factors given at
 * conversion; with pOverride the source's main attribute value moves to the main attribute of the
 * new class. Damage is the source's raw weapon range times damageFactor, and life follows the new
 * class's life multiplier and the current Level, which the caller may still shift. The factor
 * parameters of the getters are ignored, as the values are fixed.
 */
namespace TorleLix.Common;

public class FixValuePlayer : IFighter
{
    private readonly ClassType classType;
    private readonly string name;
    private readonly long strength, dexterity, intelligence, stamina, luck;
    private readonly long minDamage, maxDamage;
    private readonly int armor;
    private readonly int portalDamageModifier, portalLifeModifier;
    private readonly Enchantment enchantments;

    private FixValuePlayer(EquippableFighter src, ClassType ct, DSkillJar potionBoni, DSkillJar petBoni, bool pOverride, double damageFactor)
    {
        classType = ct;
        name = src.getName();
        Level = src.getLevel();
        var values = Enum.GetValues<Skilltype>().ToDictionary(t => t, t => t switch
        {
            Skilltype.Strength => src.getStrength(potionBoni.Strength, petBoni.Strength),
            Skilltype.Dexterity => src.getDexterity(potionBoni.Dexterity, petBoni.Dexterity),
            Skilltype.Intelligence => src.getIntelligence(potionBoni.Intelligence, petBoni.Intelligence),
            Skilltype.Endurance => src.getStamina(potionBoni.Endurance, petBoni.Endurance),
            _ => src.getLuck(potionBoni.Luck, petBoni.Luck)
        });
        var fromMain = src.GetClass().MainClassType().MainAttribute();
        var toMain = ct.MainClassType().MainAttribute();
        if (pOverride && fromMain != toMain)
        {
            (values[fromMain], values[toMain]) = (values[toMain], values[fromMain]);
        }
        strength = values[Skilltype.Strength];
        dexterity = values[Skilltype.Dexterity];
        intelligence = values[Skilltype.Intelligence];
        stamina = values[Skilltype.Endurance];
        luck = values[Skilltype.Luck];
        // Without a weapon both stay 0, which the simulator turns into unarmed damage.
        minDamage = (long)((src.Weapon?.MinDmg ?? 0) * damageFactor);
        maxDamage = (long)((src.Weapon?.MaxDmg ?? 0) * damageFactor);
        armor = src.getArmor();
        portalDamageModifier = src.getPortalDamageModifier();
        portalLifeModifier = src.getPortalLifeModifier();
        enchantments = ((IFighter)src).GetEnchantments();
    }

    public static FixValuePlayer toClass(EquippableFighter src, ClassType ct, DSkillJar potionBoni, DSkillJar petBoni, bool pOverride, double damageFactor) =>
        new(src, ct, potionBoni, petBoni, pOverride, damageFactor);

    public int Level { get; set; }

    public Skills Skills => new((SkillJar)getAllSkills(), SkillJar.Empty);

    public ClassType GetClass() => classType;

    public int getLevel() => Level;

    public string getName() => name;

    public long getStrength(double? pPotionFactor = null, double? pPetFactor = null) => strength;

    public long getDexterity(double? pPotionFactor = null, double? pPetFactor = null) => dexterity;

    public long getIntelligence(double? pPotionFactor = null, double? pPetFactor = null) => intelligence;

    public long getStamina(double? pPotionFactor = null, double? pPetFactor = null) => stamina;

    public long getLuck(double? pPotionFactor = null, double? pPetFactor = null) => luck;

    /// <summary>
    /// Stamina times the class life multiplier, times level plus one, plus the portal percentage.
    /// </summary>
    public long getLife(double? pPotionFactor = null, double? pPetFactor = null) =>
        (long)(stamina * classType.LifeMultiplier() * (Level + 1) * (1 + portalLifeModifier / 100.0));

    public int getArmor() => armor;

    public DSkillJar getAllSkills(DSkillJar pPotionFactor = default, DSkillJar pPetFactor = default) =>
        new(strength, dexterity, intelligence, stamina, luck);

    public Enchantment GetEnchantments() => enchantments;

    public long getMinDamage() => minDamage;

    public long getMaxDamage() => maxDamage;

    public double getAverageWeaponDamage() => (minDamage + maxDamage) / 2.0;

    public int getPortalDamageModifier() => portalDamageModifier;

    public int getPortalLifeModifier() => portalLifeModifier;

    public bool getCanSimulateFight() =>
        strength != 0 && dexterity != 0 && intelligence != 0 && stamina != 0 && luck != 0 && armor != 0 && Level != 0 && maxDamage != 0;
}
