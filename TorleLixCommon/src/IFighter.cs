/*
 * Contract for any combatant the fight simulator and item checks can work with: class, level,
 * armor, weapon damage, name and the attribute values. The attribute getters take optional potion
 * and pet factors, or DSkillJar factors for getAllSkills.
 */
namespace TorleLix.Common;
public partial interface IFighter
{
    /// <summary>
    /// This is a default interface implementation, so implementers that do not define it report no
    /// enchantments.
    /// </summary>
    public Enchantment GetEnchantments() { return Enchantment.None; }
    public ClassType GetClass();
    public int getArmor();
    public long getDexterity(double? pPotionFactor = null, double? pPetFactor = null);
    public long getIntelligence(double? pPotionFactor = null, double? pPetFactor = null);
    public int getLevel();
    public long getLife(double? pPotionFactor = null, double? pPetFactor = null);
    public long getLuck(double? pPotionFactor = null, double? pPetFactor = null);
    public DSkillJar getAllSkills(DSkillJar pPotionFactor = default, DSkillJar pPetFactor = default);
    public long getMaxDamage();
    public long getMinDamage();
    public double getAverageWeaponDamage();
    public int getPortalDamageModifier();
    public string getName();
    public long getStamina(double? pPotionFactor = null, double? pPetFactor = null);
    public long getStrength(double? pPotionFactor = null, double? pPetFactor = null);
    public Skills Skills { get; }

    public bool getCanSimulateFight();
}
