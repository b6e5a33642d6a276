/*
 * Stores a fighter's stats and implements IFighter by returning them. The potion and pet factor
 * parameters are accepted but never change a result. getAllSkills bundles the five attributes into
 * a DSkillJar, Skills pairs that jar with an empty one, and CanSimulateFight gates fight
 * simulation on non-zero stats.
 */
#nullable enable

using System;

namespace TorleLix.Common
{
  public class Monster : BaseClass, IFighter
  {
    public Monster() : base("Monster") { }

    /// <summary>
    /// Not read by any fighter method here; MirrorMonster carries it over into the monster it
    /// builds.
    /// </summary>
    public int DungeonLevel { get; set; }

    public ClassType ClassType { get; set; }
    public int Armor { get; set; }
    public long Dexterity { get; set; }
    public long Intelligence { get; set; }
    public int Level { get; set; }
    public long Life { get; set; }
    public long Luck { get; set; }
    public long MaxDamage { get; set; }
    public long MinDamage { get; set; }
    public double AverageWeaponDamage { get; set; }
    public int PortalDamageModifier { get; set; }
    public String Name { get; set; }
    public long Stamina { get; set; }
    public long Strength { get; set; }

    /// <summary>
    /// Builds a new Skills object on every access.
    /// </summary>
    public Skills Skills => new Skills((SkillJar)getAllSkills(), SkillJar.Empty);

    /// <summary>
    /// False as soon as strength, armor, dexterity, intelligence, level, life, luck, maximum or
    /// minimum damage is zero. Stamina, average weapon damage and the portal modifier are not
    /// checked.
    /// </summary>
    public bool CanSimulateFight
    {
      get
      {
        return getStrength() != 0
            && getArmor() != 0
            && getDexterity() != 0
            && getIntelligence() != 0
            && getLevel() != 0
            && getLife() != 0
            && getLuck() != 0
            && getMaxDamage() != 0
            && getMinDamage() != 0;
      }
    }

    public ClassType GetClass()
    {
      return ClassType;
    }

    public int getArmor()
    {
      return Armor;
    }

    public long getDexterity(double? pPotionFactor = null, double? pPetFactor = null)
    {
      return Dexterity;
    }

    public long getIntelligence(double? pPotionFactor = null, double? pPetFactor = null)
    {
      return Intelligence;
    }

    public int getLevel()
    {
      return Level;
    }

    public long getLife(double? pPotionFactor = null, double? pPetFactor = null)
    {
      return Life;
    }

    public long getLuck(double? pPotionFactor = null, double? pPetFactor = null)
    {
      return Luck;
    }

    /// <summary>
    /// Passes each factor pair on to its getter, but the getters ignore them, so the result always
    /// equals the stored attributes. The method is virtual, so a derived type can override it.
    /// </summary>
    public virtual DSkillJar getAllSkills(DSkillJar pPotionFactor = new DSkillJar(), DSkillJar pPetFactor = new DSkillJar())
    {
      return new DSkillJar(
        getStrength(pPotionFactor.Strength, pPetFactor.Strength),
        getDexterity(pPotionFactor.Dexterity, pPetFactor.Dexterity),
        getIntelligence(pPotionFactor.Intelligence, pPetFactor.Intelligence),
        getStamina(pPotionFactor.Endurance, pPetFactor.Endurance),
        getLuck(pPotionFactor.Luck, pPetFactor.Luck));
    }

    public long getMaxDamage()
    {
      return MaxDamage;
    }

    public long getMinDamage()
    {
      return MinDamage;
    }

    public double getAverageWeaponDamage()
    {
      return AverageWeaponDamage;
    }
    public int getPortalDamageModifier()
    {
      return PortalDamageModifier;
    }

    public string getName()
    {
      return Name;
    }

    public long getStamina(double? pPotionFactor = null, double? pPetFactor = null)
    {
      return Stamina;
    }


    public long getStrength(double? pPotionFactor = null, double? pPetFactor = null)
    {
      return Strength;
    }

    public bool getCanSimulateFight()
    {
      return CanSimulateFight;
    }
  }

}
