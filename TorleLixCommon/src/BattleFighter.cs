/*
 * Builds the per-fight state of one combatant, either from a monster or from an upgradeable
 * character, and lets that state be restored and compared by value. Both constructors fill an
 * EquipmentEffects record whose element dictionaries start with every Element at zero, so later
 * rune additions always find their key. The monster path takes fixed damage and armor, and falls
 * back to scaled unarmed damage when the monster has none. The character path walks every
 * equipment slot, summing armor, setting enchantment flags, adding rune percentages and reading
 * weapon or shield values. Both paths share CalcUnarmedBaseDmg, and Reset clears only what a
 * battle changes.
 */
using System.Numerics;
using System.Runtime.CompilerServices;

namespace TorleLix.Common;

public sealed class BattleFighter
{
    public string Name
    {
        get;
        set;
    }

    public bool IsCompanion
    {
        get;
        set;
    }

    public int Level
    {
        get;
        set;
    }

    public ClassType Class
    {
        get;
        set;
    }

    public Dictionary<Skilltype, long> Attributes
    {
        get;
        set;
    }

    public long MaxHp
    {
        get;
        set;
    }

    /// <summary>
    /// Starts equal to MaxHp in both constructors, and Reset restores it to MaxHp.
    /// </summary>
    public long CurrentHp
    {
        get;
        set;
    }

    public EquipmentEffects Equip
    {
        get;
        set;
    }

    /// <summary>
    /// Stored as a multiplier rather than a percentage, so 1.0 means no bonus.
    /// </summary>
    public double PortalDmgBonus
    {
        get;
        set;
    }

    public uint RoundsStarted
    {
        get;
        set;
    }

    public uint RoundsIn1v1
    {
        get;
        set;
    }

    /// <summary>
    /// Null after construction and after Reset.
    /// </summary>
    public ClassEffect? ClassEffect
    {
        get;
        set;
    }

    public override string ToString()
    {
        return $"{Name} - ({CurrentHp}/{MaxHp})";
    }

    /// <summary>
    /// Value equality over every field except Name, so two fighters with different names but
    /// identical stats and battle state are equal. GetHashCode hashes the same fields, which keeps
    /// the two methods consistent.
    /// </summary>
    public override bool Equals(object? obj)
    {
        if (obj is BattleFighter battleFighter && IsCompanion == battleFighter.IsCompanion && Level == battleFighter.Level && Class == battleFighter.Class)
        {
            return PortalDmgBonus.Equals(battleFighter.PortalDmgBonus) && MaxHp == battleFighter.MaxHp && CurrentHp == battleFighter.CurrentHp && RoundsStarted == battleFighter.RoundsStarted && RoundsIn1v1 == battleFighter.RoundsIn1v1 && ClassEffect == battleFighter.ClassEffect && Equals(Equip, battleFighter.Equip) && Attributes.DictionaryEquals(battleFighter.Attributes);
        }

        return false;
    }

    public override int GetHashCode()
    {
        HashCode hashCode = default(HashCode);
        hashCode.Add(IsCompanion);
        hashCode.Add(Level);
        hashCode.Add(Class);
        hashCode.Add(PortalDmgBonus);
        hashCode.Add(MaxHp);
        hashCode.Add(CurrentHp);
        hashCode.Add(RoundsStarted);
        hashCode.Add(RoundsIn1v1);
        hashCode.Add(ClassEffect);
        hashCode.Add(Equip);
        Attributes.AddDictionaryToHash(ref hashCode);
        return hashCode.ToHashCode();
    }

    /// <summary>
    /// Takes level, class, attributes, life and armor straight from the monster and starts it at
    /// full hit points.
    /// </summary>
    public BattleFighter(Monster monster, Account player)
    {
        Name = monster.Name;
        (int, int) damage = ((int)monster.MinDamage, (int)monster.MaxDamage);
        var (minDamage, maxDamage) = damage;
        // When both damage values are zero, the unarmed formula is used instead, with its minimum
        // then multiplied by 4 and its maximum by 5. For example, a level 8 monster gets (1, 2)
        // and ends with (4, 10).
        if (minDamage == 0 && maxDamage == 0)
        {
            damage = CalcUnarmedBaseDmg(ItemEquipPos.Weapon, monster.Level, monster.ClassType);
            damage.Item1 *= 4;
            damage.Item2 *= 5;
        }
        IsCompanion = false;
        Level = monster.Level;
        Class = monster.ClassType;
        Attributes = monster.Skills.getTotalSkills();
        MaxHp = monster.Life;
        CurrentHp = MaxHp;
        // Monsters get no element resistance or damage and no enchantment flags, and the first
        // item of Offhand holds a block chance.
        Equip = new EquipmentEffects
        {
            ElementRes = Enum.GetValues<Element>().ToDictionary((Element a) => a, (Element a) => 0.0),
            ElementDmg = Enum.GetValues<Element>().ToDictionary((Element a) => a, (Element a) => 0.0),
            Weapon = damage,
            // warriors has 25% block without a shield
            Offhand = new ValueTuple<int, int>(monster.ClassType == ClassType.Warrior ? 25 : 0, 0),
            ReactionBoost = false,
            ExtraCritDmg = false,
            Armor = monster.Armor
        };
        PortalDmgBonus = 1.0;
        RoundsStarted = 0u;
        RoundsIn1v1 = 0u;
        ClassEffect = null;
    }

    /// <summary>
    /// Returns an unarmed damage range for a slot. Levels 10 and below always give (1, 2). Above
    /// that, (level - 9) is scaled by 1.25 for an Assassin main hand, 0.875 for an Assassin offhand
    /// and 0.7 for every other class, then by the class weapon multiplier. The minimum is two
    /// thirds and the maximum four thirds of that product, truncated and floored at 1 and 2.
    /// Example: level 20, non-Assassin, multiplier 1 gives 11 × 0.7 = 7.7, which yields (5, 10).
    /// </summary>
    private static (int, int) CalcUnarmedBaseDmg(ItemEquipPos slot, int level, ClassType ct)
    {
        if (level <= 10)
        {
            return (1, 2);
        }

        float levelsAbove9 = level - 9;
        double slotFactor;
        if (ct == ClassType.Assassin)
        {
            if (slot == ItemEquipPos.Weapon)
            {
                slotFactor = 1.25;
            }
            else
            {
                slotFactor = 0.875;
            }
        }
        else
        {
            slotFactor = 0.7;
        }

        double baseDamage = levelsAbove9 * slotFactor * ct.WeaponMultiplier();
        double minDamage = Math.Max(Math.Truncate(baseDamage * 2.0 / 3.0), 1.0);
        double maxDamage = Math.Max(Math.Truncate(baseDamage * 4.0 / 3.0), 2.0);
        return ((int)minDamage, (int)maxDamage);
    }

    /// <summary>
    /// Attributes are computed first because HitPoints takes them as input.
    /// </summary>
    public BattleFighter(UpgradeableFighter fighter)
    {
        Name = fighter.Name;
        Attributes = fighter.TotalAttributes();
        MaxHp = fighter.HitPoints(Attributes);
        CurrentHp = MaxHp;
        // Starts from an empty loadout that the slots below overwrite, so a fighter whose
        // equipment has no Weapon entry keeps (0, 0).
        Equip = new EquipmentEffects
        {
            ElementRes = Enum.GetValues<Element>().ToDictionary((Element a) => a, (Element a) => 0.0),
            ElementDmg = Enum.GetValues<Element>().ToDictionary((Element a) => a, (Element a) => 0.0),
            ReactionBoost = false,
            ExtraCritDmg = false,
            Armor = 0,
            Weapon = (0, 0),
            Offhand = (0, 0)
        };
        foreach (var (slot, item) in fighter.Equipment)
        {
            // A slot holding no Item counts as empty. An empty main hand gets unarmed damage, an
            // empty shield slot gets a second unarmed range only for Assassins, and other empty
            // slots add nothing.
            if (item is not Item equipped)
            {
                switch (slot)
                {
                    case ItemEquipPos.Weapon:
                        Equip.Weapon = CalcUnarmedBaseDmg(slot, fighter.Level, fighter.Class);
                        break;
                    case ItemEquipPos.Shield:
                        if (fighter.Class == ClassType.Assassin)
                        {
                            Equip.Offhand = CalcUnarmedBaseDmg(slot, fighter.Level, fighter.Class);
                        }

                        break;
                }
            }
            else
            {
                // Armor is summed across every equipped item, not only armor pieces.
                Equip.Armor += equipped.Armor;
                switch (equipped.Enchantment)
                {
                    case Enchantment.SwordOfVengeance:
                        Equip.ExtraCritDmg = true;
                        break;
                    case Enchantment.ShadowOfTheCowboy:
                        Equip.ReactionBoost = true;
                        break;
                }

                Rune rune;
                // Rune values are percentages stored as fractions, so a value of 30 adds 0.3 to
                // the matching entry.
                if ((rune = equipped.Rune) != null)
                {
                    switch (rune.RuneType)
                    {
                        case RuneType.FireResistance:
                            Load(is_res: true, Element.Fire);
                            break;
                        case RuneType.ColdResistence:
                            Load(is_res: true, Element.Cold);
                            break;
                        case RuneType.LightningResistance:
                            Load(is_res: true, Element.Lightning);
                            break;
                        case RuneType.TotalResistence:
                            {
                                // Iterates a copy of the keys so the loop does not enumerate the
                                // dictionary whose entries it writes.
                                foreach (Element element in Equip.ElementRes.Keys.ToList())
                                {
                                    Equip.ElementRes[element] += rune.Value / 100.0;
                                }

                                break;
                            }
                        case RuneType.FireDamage:
                            Load(is_res: false, Element.Fire);
                            break;
                        case RuneType.ColdDamage:
                            Load(is_res: false, Element.Cold);
                            break;
                        case RuneType.LightningDamage:
                            Load(is_res: false, Element.Lightning);
                            break;
                    }
                }

                // A weapon sets the damage range of the slot it sits in, so a weapon in the shield
                // slot becomes Offhand damage. A shield stores its block chance in Offhand, with 0
                // as the second value, wherever it is equipped.
                if (equipped is Weapon weapon)
                {
                    switch (slot)
                    {
                        case ItemEquipPos.Weapon:
                            Equip.Weapon = (weapon.MinDmg, weapon.MaxDmg);
                            break;
                        case ItemEquipPos.Shield:
                            Equip.Offhand = (weapon.MinDmg, weapon.MaxDmg);
                            break;
                    }
                }
                else
                {
                    if (equipped is Shield shield)
                    {
                        Equip.Offhand = (shield.BlockChance, 0);
                    }
                }

                // Local function that reads the enclosing rune. Its += relies on every Element
                // already being a key, which the initial dictionaries guarantee.
                void Load(bool is_res, Element element)
                {
                    (is_res ? Equip.ElementRes : Equip.ElementDmg)[element] += rune.Value / 100.0;
                }
            }
        }

        // Converts the percentage into a multiplier, so a bonus of 25 gives 1.25.
        PortalDmgBonus = 1.0 + fighter.PortalDamageBonus / 100.0;
        IsCompanion = fighter.IsCompanion;
        Class = fighter.Class;
        Level = fighter.Level;
    }

    /// <summary>
    /// Restores battle state so the same fighter can start another fight; attributes, MaxHp and
    /// equipment are left unchanged.
    /// </summary>
    public void Reset()
    {
        ClassEffect = null;
        CurrentHp = MaxHp;
        RoundsStarted = 0u;
        RoundsIn1v1 = 0u;
    }
}
