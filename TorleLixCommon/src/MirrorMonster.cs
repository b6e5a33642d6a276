/*
 * Copies an account's current fighting stats into a plain Monster. Each attribute is read through
 * the account's getters with default factors, and this instance's DungeonLevel is carried over.
 */
#nullable enable


namespace TorleLix.Common
{
  public class MirrorMonster : Monster
  {

    /// <summary>
    /// Returns a new Monster, not this instance, so the result is a plain Monster rather than a
    /// MirrorMonster.
    /// </summary>
    public Monster initMirrorMonster(Account acc)
    {
      return new Monster
      {
        Armor = acc.Armor,
        ClassType = acc.Class,
        Dexterity = acc.getDexterity(),
        Intelligence = acc.getIntelligence(),
        Level = acc.Level,
        Life = acc.getLife(),
        Luck = acc.getLuck(),
        MaxDamage = acc.getMaxDamage(),
        MinDamage = acc.getMinDamage(),
        AverageWeaponDamage = acc.getAverageWeaponDamage(),
        PortalDamageModifier = acc.PortalDamageBonus,
        Name = acc.Name,
        Stamina = acc.getStamina(),
        Strength = acc.getStrength(),
        DungeonLevel = DungeonLevel
      };
    }
  }
}
