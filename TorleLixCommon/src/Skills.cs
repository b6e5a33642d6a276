/*
 * The five attributes of a fighter, each with its bought base value and its bonus, plus the pet
 * bonus last computed for it. getSkillList(false) hands out the live entries, so writing a base
 * value through it changes this object; getSkillList(true) hands out copies whose bonus includes
 * the pet bonus, so base plus bonus is the full total. EquippableFighter records every attribute
 * it computes through changeCalcedBoni.
 */
namespace TorleLix.Common;

public class Skills
{
    private readonly Dictionary<Skilltype, Skill> skills;
    private readonly Dictionary<Skilltype, long> petBoni;

    public Skills(SkillJar baseSkills, SkillJar bonusSkills = default)
    {
        skills = Enum.GetValues<Skilltype>().ToDictionary(t => t, t => new Skill { BaseValue = baseSkills[t], BonusValue = bonusSkills[t] });
        petBoni = Enum.GetValues<Skilltype>().ToDictionary(t => t, _ => 0L);
    }

    /// <summary>
    /// Also takes the pet bonus of each attribute, in the order strength, dexterity, intelligence,
    /// endurance, luck.
    /// </summary>
    public Skills(SkillJar baseSkills, SkillJar bonusSkills, long strengthPetBonus, long dexterityPetBonus,
        long intelligencePetBonus, long endurancePetBonus, long luckPetBonus) : this(baseSkills, bonusSkills)
    {
        petBoni[Skilltype.Strength] = strengthPetBonus;
        petBoni[Skilltype.Dexterity] = dexterityPetBonus;
        petBoni[Skilltype.Intelligence] = intelligencePetBonus;
        petBoni[Skilltype.Endurance] = endurancePetBonus;
        petBoni[Skilltype.Luck] = luckPetBonus;
    }

    /// <summary>
    /// withPetBonus false returns the live entries; true returns copies whose BonusValue has the
    /// pet bonus added.
    /// </summary>
    public Dictionary<Skilltype, Skill> getSkillList(bool withPetBonus)
    {
        if (!withPetBonus)
            return skills;
        return skills.ToDictionary(kv => kv.Key, kv =>
        {
            var copy = kv.Value.Clone();
            copy.BonusValue += petBoni[kv.Key];
            return copy;
        });
    }

    public Dictionary<Skilltype, long> getBaseSkills() => skills.ToDictionary(kv => kv.Key, kv => kv.Value.BaseValue);

    /// <summary>
    /// Base plus bonus plus pet bonus of every attribute.
    /// </summary>
    public Dictionary<Skilltype, long> getTotalSkills() =>
        skills.ToDictionary(kv => kv.Key, kv => kv.Value.BaseValue + kv.Value.BonusValue + petBoni[kv.Key]);

    /// <summary>
    /// Records a computed attribute: boostedValue is the total without the pet bonus, so the bonus
    /// becomes boostedValue minus the base value.
    /// </summary>
    public void changeCalcedBoni(Skilltype sk, long boostedValue, long petBonus)
    {
        skills[sk].BonusValue = boostedValue - skills[sk].BaseValue;
        petBoni[sk] = petBonus;
    }

    public void changeBaseValue(Skilltype sk, long value) => skills[sk].BaseValue = value;

    public override bool Equals(object? obj) =>
        obj is Skills other && skills.DictionaryEquals(other.skills) && petBoni.DictionaryEquals(other.petBoni);

    public override int GetHashCode()
    {
        var hash = new HashCode();
        skills.AddDictionaryToHash(ref hash);
        petBoni.AddDictionaryToHash(ref hash);
        return hash.ToHashCode();
    }
}
