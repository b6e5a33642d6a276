/*
 * The fight simulator: turns every fighter into a BattleFighter and lets Battle play the fights.
 * Characters and companions go through UpgradeableFighter (gear, potions, pet and portal bonuses
 * of their own), monsters are taken as they are, and any other fighter (pets, fixed-value players)
 * is first copied into a Monster, reading its attributes with the given potion and pet factors.
 * Win chances are Battle.CalcWinrate results. Item checks equip the candidate, the current item
 * and a weakened baseline on copies of the fighter and compare how well each copy fights the
 * foes. The damage helpers repeat the fixed part of Battle's hit formula.
 */
namespace TorleLix.Common;

public class FightSimulator : IFightSimulator
{
    /// <summary>
    /// Item checks play fights in batches of this many per copy of the fighter and foe ...
    /// </summary>
    private const int BatchRuns = 250;

    /// <summary>
    /// ... until the boost is known to within this (standard error) ...
    /// </summary>
    private const double MaxBoostError = 0.005;

    /// <summary>
    /// ... or each copy of the fighter has fought this many fights, spread over the foes.
    /// </summary>
    private const int MaxRunsPerCopy = 30000;

    /// <summary>
    /// Smallest gain of the current item over the baseline that a boost is measured against, so
    /// an item that adds nothing (such as an empty socket) does not divide by zero.
    /// </summary>
    private const double MinItemGain = 0.01;

    public int MaxSimulatedRounds { get; set; } = 7;

    public double RageBonus { get; set; }

    /// <summary>
    /// Every simulation type asks for the win chance of pPal here. With decreaseLife pPal fights
    /// with 90 % of its hit points.
    /// </summary>
    public double simulate(IFighter pPal, IFighter pFoe, (DSkillJar highestSkills, DSkillJar wearSkill) skillBoniPal,
        (DSkillJar highestSkills, DSkillJar wearSkill) skillBoniFoe, SimulationType simType = SimulationType.WinChance,
        bool decreaseLife = false)
    {
        var pal = ToFighter(pPal, skillBoniPal);
        if (decreaseLife)
        {
            pal.MaxHp = (long)(pal.MaxHp * 0.9);
            pal.CurrentHp = pal.MaxHp;
        }
        return new Battle(pal, ToFighter(pFoe, skillBoniFoe)).CalcWinrate().Item1;
    }

    /// <summary>
    /// simItems are (candidate, item worn now, weakened baseline). Each goes into the slot
    /// (position, or the candidate's own) of a copy of pal, so pal itself stays unchanged; a null
    /// item leaves the slot empty. With a gem, empty sockets of candidate and worn item get it.
    /// Each copy is scored against every foe: the win rate for SimulationType.WinChance, otherwise
    /// the mean of (own hit point share - foe hit point share) at the end of each fight, which
    /// still moves when every fight is won or lost; fights are added in batches until the boost
    /// is known closely enough or a cap is reached. Returns [boost, candidate score, current score,
    /// baseline score], where boost is how much more the candidate adds over the baseline than
    /// the worn item does: 0.05 means 5 % more.
    /// </summary>
    public double[] checkItem(IEquippableFighter pal, (IItem, IItem, IItem) simItems, IFighter[] simFoes,
        (DSkillJar highestSkills, DSkillJar wearSkill) charBoni, (DSkillJar highestSkills, DSkillJar wearSkill) foeBoni,
        Gem gem = null, ItemType position = ItemType.None, SimulationType simType = SimulationType.WinChance)
    {
        if (simFoes == null || simFoes.Length == 0)
            throw new FightSimException("No foes to check the item against");
        var (candidate, current, baseline) = simItems;
        if (candidate is not Item candidateItem)
            throw new FightSimException("The item to check is missing");
        var slot = position != ItemType.None ? position : candidateItem.Position;
        // Foes whose data is not complete are left out.
        var foes = simFoes.Where(f => f.getCanSimulateFight()).Select(f => ToFighter(f, foeBoni)).ToArray();
        if (foes.Length == 0)
            throw new FightSimException("None of the foes can be simulated");

        BattleFighter Equipped(IItem? item, bool fillSocket)
        {
            var copy = pal.Copy(true);
            if (item == null)
                copy.DeleteItem(slot);
            else
                copy.equipItem(fillSocket ? WithGem(item, gem) : item, slot);
            return ToFighter(copy, charBoni);
        }

        BattleFighter[] copies = [Equipped(candidate, true), Equipped(current, true), Equipped(baseline, false)];
        double[] scores;
        double Boost() => (scores[0] - scores[1]) / Math.Max(scores[1] - scores[2], MinItemGain);
        if (simType == SimulationType.WinChance)
        {
            scores = copies.Select(c => foes.Average(foe => new Battle(c, foe).CalcWinrate().Item1)).ToArray();
            return [Boost(), .. scores];
        }

        // Per copy and foe: sum and sum of squares of the end-of-fight balance.
        var battles = copies.Select(c => foes.Select(foe => new Battle(c, foe)).ToArray()).ToArray();
        var sum = new double[copies.Length, foes.Length];
        var squares = new double[copies.Length, foes.Length];
        var runs = 0;
        var maxRuns = Math.Max(MaxRunsPerCopy / foes.Length, BatchRuns);
        double error;
        do
        {
            for (var c = 0; c < copies.Length; c++)
            {
                for (var f = 0; f < foes.Length; f++)
                {
                    for (var i = 0; i < BatchRuns; i++)
                    {
                        battles[c][f].Simulate();
                        var balance = HpShare(copies[c]) - HpShare(foes[f]);
                        sum[c, f] += balance;
                        squares[c, f] += balance * balance;
                    }
                }
            }
            runs += BatchRuns;
            scores = Enumerable.Range(0, copies.Length).Select(c => Enumerable.Range(0, foes.Length).Average(f => sum[c, f] / runs)).ToArray();
            // Variance of a copy's score: the mean of the foes' sample means.
            double Variance(int c) => Enumerable.Range(0, foes.Length)
                .Sum(f => Math.Max(squares[c, f] / runs - Math.Pow(sum[c, f] / runs, 2), 0) / runs) / (foes.Length * foes.Length);
            error = Math.Sqrt(Variance(0) + Variance(1)) / Math.Max(scores[1] - scores[2], MinItemGain);
        } while (error > MaxBoostError && runs < maxRuns);
        return [Boost(), .. scores];
    }

    public double Compare(IFighter oldAcc, IFighter newAcc, IFighter target,
        (DSkillJar highestSkills, DSkillJar wearSkill) accBoni, (DSkillJar highestSkills, DSkillJar wearSkill) targetBoni,
        SimulationType simType = SimulationType.WinChance) =>
        simulate(newAcc, target, accBoni, targetBoni, simType) - simulate(oldAcc, target, accBoni, targetBoni, simType);

    /// <summary>
    /// The weapon damage pFoe must have for one plain hit (no crit, first round) to deal foeDamage
    /// to pPal.
    /// </summary>
    public int reverseSimulateWeaponDamage(IFighter pPal, IFighter pFoe, int foeDamage)
    {
        var factor = HitFactor(ToFighter(pFoe, default), ToFighter(pPal, default));
        return factor <= 0 ? 0 : (int)Math.Round(foeDamage / factor);
    }

    /// <summary>
    /// The armour pFoe must have for one plain hit of pPal's average weapon damage to deal
    /// palDamage. Against mage hits armour does nothing, so pFoe's own armour is returned; at the
    /// class's damage-reduction cap the armour that reaches the cap is returned.
    /// </summary>
    public int reverseSimulateArmor(IFighter pPal, IFighter pFoe, int palDamage)
    {
        var attacker = ToFighter(pPal, default);
        var defender = ToFighter(pFoe, default);
        var armorFactor = defender.Class.ArmorFactor();
        if (attacker.Class == ClassType.Mage || armorFactor <= 0)
            return pFoe.getArmor();
        var unreduced = (attacker.Equip.Weapon.Item1 + attacker.Equip.Weapon.Item2) / 2.0 * HitFactor(attacker, defender, false);
        if (unreduced <= 0)
            return pFoe.getArmor();
        var reduction = Math.Clamp(1.0 - palDamage / unreduced, 0.0, defender.Class.MaxDamageReduction());
        return (int)Math.Round(reduction * attacker.Level * 100.0 / armorFactor);
    }

    /// <summary>
    /// Puts the settings back to their defaults; fights themselves keep no state here.
    /// </summary>
    public void reset()
    {
        MaxSimulatedRounds = 7;
        RageBonus = 0;
    }

    /// <summary>
    /// Win chance of g1's members, one after another, against g2's members.
    /// </summary>
    public double simulate(Guild g1, Guild g2, SimulationType simType) =>
        Fight(GuildTeam(g1), GuildTeam(g2));

    /// <summary>
    /// Win chance of the guild's members against the raid's mobs in order and then its boss.
    /// </summary>
    public double simulate(Guild guild, GuildRaid raid, SimulationType simType) =>
        Fight(GuildTeam(guild), raid.Monster.Append(raid.Boss).Select(m => ToFighter(m, default)).ToList());

    /// <summary>
    /// Share of the damage of foe's hits that pal's armour takes away (Battle multiplies by one
    /// minus this); hits of mages ignore armour.
    /// </summary>
    public double CalculateDamageReduction(IFighter pal, IFighter foe) =>
        foe.GetClass() == ClassType.Mage || foe.getLevel() <= 0
            ? 0
            : Math.Min(pal.getArmor() * pal.GetClass().ArmorFactor() / foe.getLevel() / 100.0, pal.GetClass().MaxDamageReduction());

    /// <summary>
    /// Five times luck over twice the enemy level, in percent, capped at 50 %.
    /// </summary>
    public double CalculateCritChance(long yourLuck, int enemyLevel) =>
        enemyLevel <= 0 ? 0.5 : Math.Min(yourLuck * 5.0 / (enemyLevel * 2) / 100, 0.5);

    #region Helper methods

    /// <summary>
    /// Builds the battle state of a fighter. boni are (potion factors, pet factors) and are only
    /// read for fighters that are copied into a Monster; characters and companions bring their own.
    /// </summary>
    private static BattleFighter ToFighter(IFighter f, (DSkillJar potion, DSkillJar pet) boni)
    {
        if (f.GetClass() == ClassType.All)
            throw new FightSimException($"{f.getName()} has no class to fight with");
        var fighter = f switch
        {
            Player p => new BattleFighter(new UpgradeableFighter(p)),
            Companion c => new BattleFighter(new UpgradeableFighter(c)),
            Monster m => new BattleFighter(m, null!),
            _ => new BattleFighter(AsMonster(f, boni), null!)
        };
        if (f is not (Player or Companion))
            fighter.PortalDmgBonus = 1.0 + f.getPortalDamageModifier() / 100.0;
        // A range given the wrong way round (maximum first) would make Battle's random draw throw.
        var (min, max) = fighter.Equip.Weapon;
        if (min > max)
            fighter.Equip.Weapon = (max, min);
        return fighter;
    }

    private static Monster AsMonster(IFighter f, (DSkillJar potion, DSkillJar pet) boni) => new()
    {
        Name = f.getName(),
        Level = f.getLevel(),
        ClassType = f.GetClass(),
        Armor = f.getArmor(),
        Strength = f.getStrength(boni.potion.Strength, boni.pet.Strength),
        Dexterity = f.getDexterity(boni.potion.Dexterity, boni.pet.Dexterity),
        Intelligence = f.getIntelligence(boni.potion.Intelligence, boni.pet.Intelligence),
        Stamina = f.getStamina(boni.potion.Endurance, boni.pet.Endurance),
        Luck = f.getLuck(boni.potion.Luck, boni.pet.Luck),
        Life = f.getLife(boni.potion.Endurance, boni.pet.Endurance),
        MinDamage = f.getMinDamage(),
        MaxDamage = f.getMaxDamage(),
        AverageWeaponDamage = f.getAverageWeaponDamage(),
        PortalDamageModifier = f.getPortalDamageModifier()
    };

    /// <summary>
    /// A copy of the item with gem in its socket when the socket holds no real gem; otherwise the
    /// item itself.
    /// </summary>
    private static IItem WithGem(IItem item, Gem? gem)
    {
        if (gem == null || item is not Item i || !i.HasSocket || i.Gem is { GemType: not GemType.None })
            return item;
        var copy = i.Clone();
        copy.changeGem(gem);
        return copy;
    }

    private static double HpShare(BattleFighter f) => f.MaxHp <= 0 ? 0 : Math.Max(f.CurrentHp, 0) / (double)f.MaxHp;

    /// <summary>
    /// The fixed factor Battle applies to a weapon roll of attacker against defender in the first
    /// round without class effects or crit: main attribute bonus, portal bonus, element bonus,
    /// armour reduction (optional) and class damage factor.
    /// </summary>
    private static double HitFactor(BattleFighter attacker, BattleFighter defender, bool withArmor = true)
    {
        var mainAttr = attacker.Class.MainClassType().MainAttribute();
        var skill = attacker.Attributes[mainAttr];
        var bonus = 1.0 + Math.Max(skill / 2, skill - defender.Attributes[mainAttr] / 2) / 10.0;
        var element = 1.0;
        foreach (var e in Enum.GetValues<Element>())
        {
            if (attacker.Equip.ElementDmg[e] > defender.Equip.ElementDmg[e])
                element += attacker.Equip.ElementDmg[e] - defender.Equip.ElementDmg[e];
        }
        var reduction = !withArmor || attacker.Class == ClassType.Mage || attacker.Level <= 0
            ? 1.0
            : 1.0 - Math.Min(defender.Equip.Armor * defender.Class.ArmorFactor() / attacker.Level / 100.0, defender.Class.MaxDamageReduction());
        return bonus * attacker.PortalDmgBonus * element * reduction * attacker.Class.DamageFactor(defender.Class);
    }

    private static List<BattleFighter> GuildTeam(Guild guild)
    {
        var team = guild.Members.Where(m => m.getCanSimulateFight()).Select(m => ToFighter(m, default)).ToList();
        if (team.Count == 0)
            throw new FightSimException($"Guild {guild.Name} has no members to fight with");
        return team;
    }

    /// <summary>
    /// Win chance of the left team; each team sends its next fighter when the current one falls.
    /// </summary>
    private static double Fight(List<BattleFighter> left, List<BattleFighter> right)
    {
        var battle = new Battle(left[0], right[0]) { Left = new BattleTeam(left), Right = new BattleTeam(right) };
        return battle.CalcWinrate().Item1;
    }

    #endregion
}
