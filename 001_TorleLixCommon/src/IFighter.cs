/*
 * Declares the read-only view of a fighter: damage range, level, the five attributes, life,
 * armour, enchantments, weapon and gem factors and portal modifiers. The attribute and life
 * getters take optional potion and pet factors, so one fighter can be read with or without boosts.
 */
using TorleLix.Common;

namespace TorleLix.Common {
	public interface IFighter
	{
		long getMinDamage();
        long getMaxDamage();
		int getLevel();
        long getStrength(double? pPotionFactor = null, double? pPetFactor = null);
        long getDexterity(double? pPotionFactor = null, double? pPetFactor = null);
        long getIntelligence(double? pPotionFactor = null, double? pPetFactor = null);
        long getStamina(double? pPotionFactor = null, double? pPetFactor = null);
        long getLuck(double? pPotionFactor = null, double? pPetFactor = null);
        long getLife(double? pPotionFactor = null, double? pPetFactor = null) ;
        long getLife();
        int getArmor();
		DSkillJar getAllSkills(DSkillJar pPotionFactor = default, DSkillJar pPetFactor = default);
		Enchantment GetEnchantments();
        double getAverageWeaponDamage();
        int getWeaponGemFactor();
        string getName();
        int getPortalDamageModifier();
        int getPortalLifeModifier();
	}
}
