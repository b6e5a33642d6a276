/*
 * Holds a fighter's base data, copied from a player or from an account's companion, and derives
 * its final attributes and hit points. The constructors take level, class, base skills, pet and
 * portal bonuses, potions and a clone of the equipment. TotalAttributes adds item and gem values
 * and then applies class, potion and pet multipliers. HitPoints turns the endurance it returns
 * into a hit point total.
 */
namespace TorleLix.Common;

public sealed class UpgradeableFighter
{
    public string Name;
    public bool IsCompanion;
    public int Level;
    public ClassType Class;
    /// <summary>
    /// Base skill points, added per skill after the war mage bonus.
    /// </summary>
    public Dictionary<Skilltype, long> AttributeBasis;
    public Dictionary<Skilltype, double> PetAttributeBonusPerc;
    public Equipment Equipment;
    public List<Potion> Potions;
    public int PortalHpBonus;
    public int PortalDamageBonus;

    public UpgradeableFighter(Player player)
    {
        Name = player.Name;
        PetAttributeBonusPerc =
            Enum.GetValues<Skilltype>().ToDictionary(typ => typ, player.getPetBonus);
        PortalHpBonus = player.PortalLifeBonus;
        PortalDamageBonus = player.PortalDamageBonus;
        IsCompanion = false;
        Level = player.Level;
        Class = player.Class;
        AttributeBasis = player.Skills.getBaseSkills();
        Equipment = player.Equipment.Clone();
        Potions = new[] { player.Potion1, player.Potion2, player.Potion3 }.Where(a => a != null).ToList()!;
    }

    /// <summary>
    /// Level, class and equipment come from the companion; base skills, pet and portal bonuses and
    /// potions come from the owning account.
    /// </summary>
    public UpgradeableFighter(Companion companion)
    {
        var player = companion.Account;
        Name = $"{player.Name}'s {companion.GetClass()} companion";
        PetAttributeBonusPerc =
            Enum.GetValues<Skilltype>().ToDictionary(typ => typ, player.getPetBonus);
        PortalHpBonus = player.PortalLifeBonus;
        PortalDamageBonus = player.PortalDamageBonus;
        IsCompanion = true;
        Level = companion.Level;
        Class = companion.GetClass();
        AttributeBasis = player.Skills.getBaseSkills();
        Equipment = companion.Equipment.Clone();
        Potions = new[] { player.Potion1, player.Potion2, player.Potion3 }.Where(a => a != null).ToList()!;
    }


    /// <summary>
    /// Adds up item attributes and gems, then per skill applies in order: war mage bonus, base
    /// skills, potion percentage, pet percentage, each truncated; the order matters because every
    /// step multiplies the running total.
    /// </summary>
    public Dictionary<Skilltype, long> TotalAttributes()
    {
        var attributes = Enum.GetValues<Skilltype>().ToDictionary(a => a, _ => 0L);
        foreach (var (_, item) in Equipment)
        {
            if (item is null) continue;

            foreach (var t in Enum.GetValues<Skilltype>())
            {
                attributes[t] += item.GetAttribute(t);
            }

            var gem = item.Gem;
            if (gem is null) continue;

            var gemValue = gem.Value;
            // A gem in a player's weapon counts double, while companions get the plain value.
            if (item is Weapon && !IsCompanion)
            {
                gemValue *= 2;
            }

            switch (gem.GemType)
            {
                case GemType.None:
                    break;
                case GemType.Strength:
                    attributes[Skilltype.Strength] += gemValue;
                    break;
                case GemType.Dexterity:
                    attributes[Skilltype.Dexterity] += gemValue;
                    break;
                case GemType.Intelligence:
                    attributes[Skilltype.Intelligence] += gemValue;
                    break;
                case GemType.Constitution:
                    attributes[Skilltype.Endurance] += gemValue;
                    break;
                case GemType.Luck:
                    attributes[Skilltype.Luck] += gemValue;
                    break;
                case GemType.All:
                    foreach (var attr in Enum.GetValues<Skilltype>())
                    {
                        attributes[attr] += gemValue;
                    }

                    break;
                case GemType.Legendary:
                    attributes[Skilltype.Endurance] += gemValue;
                    attributes[Class.MainAttribute()] += gemValue;
                    break;
            }
        }

        // The war mage bonus applies only to item totals; for example, 900 from items becomes 999
        // after truncation.
        var warMageBonus = Class == ClassType.WarMage ? 0.1111 : 0;
        var petBonus = PetAttributeBonusPerc;
        foreach (var (skillType, itemTotal) in attributes)
        {
            var total = itemTotal;
            total += (long)(total * warMageBonus);
            total += AttributeBasis[skillType];

            // Only the first potion matching the skill counts.
            var potion = Potions.Where(a => a.PotionType == skillType.GetPotionType()).FirstOrDefault();
            if (potion != null)
            {
                total += (long)(total * potion.PotionSize.Effect());
            }

            var petBonusVal = (long)(total * petBonus[skillType]);
            total += petBonusVal;
            attributes[skillType] = total;
        }

        return attributes;
    }

    /// <summary>
    /// Endurance times a class factor times level plus one, then +25% with an eternal life potion,
    /// then the portal percentage, then the summed extra-hit-point runes as a percentage; a level
    /// 99 player warrior with endurance 1000 starts at 1000 * 5 * 100 = 500000.
    /// </summary>
    public long HitPoints(Dictionary<Skilltype, long> attributes)
    {
        var base_attribute = attributes[Skilltype.Endurance];
        var base_attr_multiplier =  Class switch
        {
            ClassType.Warrior => IsCompanion ? 6.1 : 5,
            ClassType.Paladin => 6,
            ClassType.WarMage or ClassType.Druid => 5,
            ClassType.Scout or ClassType.Assassin or ClassType.Berserker or ClassType.DemonHunter or ClassType.Necromancer => 4,
            ClassType.PlagueDoctor => 4,
            ClassType.Mage or ClassType.Bard => 2,
        };
        base_attribute = (long)(base_attribute * base_attr_multiplier);
        base_attribute *= Level + 1;
        if (Potions.Where(a => a.PotionType == PotionType.Eternal_Life).FirstOrDefault() != null)
        {
            base_attribute = (long)(base_attribute * 1.25);
        }

        var portalBonus = (long)(base_attribute * (PortalHpBonus / 100.0));
        base_attribute += portalBonus;
        var runeExtra = 0;
        foreach (var rune in Equipment.Values.Select(a => a?.Rune).OfType<Rune>())
        {
            if (rune.RuneType == RuneType.ExtraHitPoints)
            {
                runeExtra += rune.Value;
            }
        }

        var runeBonus = (long)(base_attribute * (runeExtra / 100.0));
        base_attribute += runeBonus;
        return base_attribute;
    }
}
