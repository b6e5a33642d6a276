/*
 * Models a player's companion as an equippable fighter whose stats, life and damage combine its
 * own gear with the owning account's potion and pet bonuses. The constructor fixes the class and
 * picks a localized name, and Level raises a change notification only when its value really
 * changes. Each stat getter falls back to the account's current bonus when no factor is passed.
 * Damage uses the weapons, or the base damage when there is no main weapon, scaled by DamageFactor
 * and MainStat. Enemies for simulation are read from the account.
 */
namespace TorleLix.Common;

using TorleLix.Properties;
using System.ComponentModel;

public class Companion : EquippableFighter, INotifyPropertyChanged
{
    private readonly ClassType _class;

    private readonly string name = "";

    public Companion(Account acc, ClassType type) : base("Companion")
    {
        this.Account = acc;
        this._class = type;
        // Class types other than the three listed keep the empty name.
        name = type switch
        {
            ClassType.Mage => Resources.Begleiter_Magier,
            ClassType.Scout => Resources.Begleiter_Kundschafter,
            ClassType.Warrior => Resources.Begleiter_Krieger,
            _ => name
        };
    }

    /// <summary>
    /// Gets the account.
    /// </summary>
    /// <value>The account.</value>
    public Account Account { get; private set; }

    private int level;

    public int Level
    {
        get => level;
        set
        {
            if (level == value)
            {
                return;
            }
            level = value;
            NotifyPropertyChanged(nameof(Level));
        }
    }

    public override IFighter[] SimulatorEnemies
    {
        get
        {
            return this.Account.SimulatorEnemies;
        }
    }

    public int MinDamageBase { get; set; }

    public int MaxDamageBase { get; set; }


    public override int getWeaponGemFactor()
    {
        return 1;
    }

    public override int getLevel()
    {
        return Level;
    }

    public override string getName()
    {
        return name;
    }

    public override ClassType GetClass()
    {
        return _class;
    }

    /// <summary>
    /// Companions may equip whatever the base allows except shields.
    /// </summary>
    public override bool canEquipItem(Item item)
    {
        return base.canEquipItem(item) && !(item.Position == ItemType.Shield);
    }

    /// <summary>
    /// A null factor means the account's current bonus is used; any passed value, zero included,
    /// replaces it.
    /// </summary>
    public override long getDexterity(double? pPotionFactor = null, double? pPetFactor = null)
    {
        return base.getDexterity(pPotionFactor ?? this.Account.getPotionBonus(PotionType.Dexterity),
        pPetFactor ?? this.Account.getPetBonus(Skilltype.Dexterity));
    }

    public override long getIntelligence(double? pPotionFactor = null, double? pPetFactor = null)
    {
        return base.getIntelligence(pPotionFactor ?? this.Account.getPotionBonus(PotionType.Intelligence),
            pPetFactor ?? this.Account.getPetBonus(Skilltype.Intelligence));
    }

    public override long getLuck(double? pPotionFactor = null, double? pPetFactor = null)
    {
        return base.getLuck(pPotionFactor ?? this.Account.getPotionBonus(PotionType.Luck),
            pPetFactor ?? this.Account.getPetBonus(Skilltype.Luck));
    }

    /// <summary>
    /// Stamina draws on the Constitution potion and the Endurance pet skill.
    /// </summary>
    public override long getStamina(double? pPotionFactor = null, double? pPetFactor = null)
    {
        return base.getStamina(pPotionFactor ?? this.Account.getPotionBonus(PotionType.Constitution),
            pPetFactor ?? this.Account.getPetBonus(Skilltype.Endurance));
    }

    public override long getStrength(double? pPotionFactor = null, double? pPetFactor = null)
    {
        return base.getStrength(pPotionFactor ?? this.Account.getPotionBonus(PotionType.Strength),
            pPetFactor ?? this.Account.getPetBonus(Skilltype.Strength));
    }

    public override long getLife()
    {
        var life = base.getLife(
            this.Account.getPotionBonus(PotionType.Constitution),
            this.Account.getPetBonus(Skilltype.Endurance));

        // Eternal Life in any of the account's three potion slots adds a quarter, e.g. 10000 life
        // becomes 12500.
        bool hasEternalLife = new[] { this.Account.Potion1, this.Account.Potion2, this.Account.Potion3 }.Where(p => p != null && p.PotionType == PotionType.Eternal_Life).Any();

        double lifeBonus = 0;
        if (hasEternalLife)
        {
            lifeBonus += life * 0.25;
        }

        return (long)(life + lifeBonus);
    }

    public override long getMaxDamage()
    {
        double dmg = 0;
        // Without a main weapon MaxDamageBase is used; an off-hand weapon then adds its own damage
        // on top.
        dmg = this.Weapon == null ? dmg + MaxDamageBase : dmg + this.Weapon.MaxDmg;
        if (this.OffHand is Weapon offhandWeapon)
        {
            dmg += offhandWeapon.MaxDmg;
        }

        // The floor of 1 keeps damage positive before it is scaled.
        dmg = Math.Max(1, dmg);

        dmg *= DamageFactor;

        // Each 10 points of MainStat adds 100%: base 50, factor 1 and MainStat 200 give 50 × 21 =
        // 1050; a zero MainStat counts as 1, and the cast to long truncates.
        var mainStat = MainStat == 0 ? 1 : MainStat;
        dmg = (long)(dmg * (1 + (mainStat / 10.0)));

        return (long)dmg;
    }

    public override long getMinDamage()
    {
        double dmg = this.Weapon?.MinDmg ?? MinDamageBase;
        if (this.OffHand is Weapon offhandWeapon)
        {
            dmg += offhandWeapon.MinDmg;
        }

        dmg = Math.Max(1, dmg);

        dmg *= DamageFactor;

        // Any MainStat of zero or below counts as 1 here.
        var mainStat = MainStat <= 0 ? 1 : MainStat;
        dmg = (long)(dmg * (1 + (mainStat / 10.0)));

        return (long)dmg;
    }

    /// <summary>
    /// The average ignores the off-hand and DamageFactor and uses either the weapon's range or the
    /// base range.
    /// </summary>
    public override double getAverageWeaponDamage()
    {
        var weapon = this.Weapon;
        if (weapon is not null)
        {
            return (weapon.MinDmg + weapon.MaxDmg) / 2.0;
        }
        return (MinDamageBase + MaxDamageBase) / 2.0;
    }

    /// <summary>
    /// Portal modifiers are always zero for companions.
    /// </summary>
    public override int getPortalDamageModifier() => 0;


    public override int getPortalLifeModifier() => 0;
}
