/*
 * Collects the combat values a fighter draws from its gear as a mutable record compared by value.
 * Equals and GetHashCode cover the same fields: both damage pairs, both flags, armor and both
 * element dictionaries.
 */
namespace TorleLix.Common;

public sealed class EquipmentEffects
{
    public (int, int) Weapon
    {
        get;
        set;
    }

    /// <summary>
    /// Depending on the equipped item, holds either a damage range or a block chance with 0 as the
    /// second value.
    /// </summary>
    public (int, int) Offhand
    {
        get;
        set;
    }

    public bool ReactionBoost
    {
        get;
        set;
    }

    public bool ExtraCritDmg
    {
        get;
        set;
    }

    public int Armor
    {
        get;
        set;
    }

    /// <summary>
    /// Empty by default. BattleFighter replaces both dictionaries with ones containing every
    /// Element and adds rune fractions to them, such as 0.3 for a value of 30.
    /// </summary>
    public Dictionary<Element, double> ElementRes
    {
        get;
        set;
    } = new Dictionary<Element, double>();


    public Dictionary<Element, double> ElementDmg
    {
        get;
        set;
    } = new Dictionary<Element, double>();


    public override bool Equals(object? obj)
    {
        if (obj is EquipmentEffects equipmentEffects)
        {
            (int, int) pair = Weapon;
            var (first, second) = pair;
            pair = equipmentEffects.Weapon;
            // The tuples are compared item by item, and any mismatch falls through to false.
            if (first == pair.Item1 && second == pair.Item2)
            {
                pair = Offhand;
                (first, second) = pair;
                pair = equipmentEffects.Offhand;
                if (first == pair.Item1 && second == pair.Item2 && ReactionBoost == equipmentEffects.ReactionBoost && ExtraCritDmg == equipmentEffects.ExtraCritDmg && Armor == equipmentEffects.Armor && ElementRes.DictionaryEquals(equipmentEffects.ElementRes) && ElementDmg.DictionaryEquals(equipmentEffects.ElementDmg))
                {
                    return true;
                }
            }
        }

        return false;
    }

    public override int GetHashCode()
    {
        HashCode hashCode = default(HashCode);
        hashCode.Add(Weapon);
        hashCode.Add(Offhand);
        hashCode.Add(ReactionBoost);
        hashCode.Add(ExtraCritDmg);
        hashCode.Add(Armor);
        ElementRes.AddDictionaryToHash(ref hashCode);
        ElementDmg.AddDictionaryToHash(ref hashCode);
        return hashCode.ToHashCode();
    }
}
