/*
 * Declares the read-only view of a fighter: damage range, level, the five attributes, life,
 * armour, enchantments, weapon and gem factors and portal modifiers. The attribute and life
 * getters take optional potion and pet factors, so one fighter can be read with or without boosts.
 */
using TorleLix.Common;

namespace TorleLix.Common {
	public partial interface IFighter
	{
        long getLife() => getLife(null, null);
        int getWeaponGemFactor() => 1;
        int getPortalLifeModifier() => 0;
	}
}
