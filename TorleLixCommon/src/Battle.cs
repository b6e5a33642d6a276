/*
 * Runs turn-based fights between two teams of fighters and estimates how often the left team wins.
 * SimulateTurn matches each team's current fighter, decides who strikes first and runs the
 * attacker's class ability. When a defender drops to zero hit points, the defender's team moves on
 * to its next fighter. Simulate repeats turns from a reset state until one side has no fighters
 * left. CalcWinrate runs Simulate many times and keeps each result in a shared cache keyed by the
 * battle and the simulation count, while attack works out the damage of one hit and DoDamage
 * applies it, including demon hunter revivals.
 */
using AdaptiveExpressions;

namespace TorleLix.Common;

public sealed class Battle
{
    /// <summary>
    /// Shared by every battle and thread, so each access below is wrapped in a lock on this object;
    /// it is built with a size of 10000 and maps (battle, maxSims) to (win rate, wins,
    /// simulations).
    /// </summary>
    private static readonly LRUCache<(Battle, int), (double, int, int)> battleCache = new(10000);
    
    /// <summary>
    /// Hash and equality go by round, starter and both teams, which is what lets a battle be part
    /// of the cache key.
    /// </summary>
    public override int GetHashCode() =>
        HashCode.Combine(Round, Started, Left, Right);

    public override bool Equals(object? obj) =>
        obj is Battle battle &&
        Round == battle.Round &&
        Equals(Started, battle.Started) &&
        Equals(Left, battle.Left) &&
        Equals(Right, battle.Right);

    /// <summary>
    /// Counts the turns taken since the last Reset; attack also reads it to scale damage upward as
    /// the fight goes on.
    /// </summary>
    public int Round;
    /// <summary>
    /// Side that struck first in the current fight; it is null until the first turn decides it and
    /// is then used to alternate the first strike.
    /// </summary>
    public BattleSide? Started;
    public BattleTeam Left;
    public BattleTeam Right;

    /// <summary>
    /// Puts the player first on the left, followed by whichever companions exist when
    /// withCompanions is set, each converted through UpgradeableFighter; the monster is the only
    /// fighter on the right and is built with the player passed in.
    /// </summary>
    public Battle(Account player, Monster monster, bool withCompanions)
    {
        List<UpgradeableFighter> playerTeam = [new UpgradeableFighter(player)];
        if (withCompanions)
        {
            if (player.CompanionWarrior != null) playerTeam.Add(new UpgradeableFighter(player.CompanionWarrior));
            if (player.CompanionMage != null) playerTeam.Add(new UpgradeableFighter(player.CompanionMage));
            if (player.CompanionScout != null) playerTeam.Add(new UpgradeableFighter(player.CompanionScout));
        }
        Left = new BattleTeam(playerTeam.Select(a => new BattleFighter(a)).ToList());
        Right = new BattleTeam([new BattleFighter(monster, player)]);
    }
    
    /// <summary>
    /// One-on-one battle with a single fighter on each side.
    /// </summary>
    public Battle(BattleFighter player, BattleFighter other)
    {
        Left = new BattleTeam([player]);
        Right = new BattleTeam([other]);
    }

    /// <summary>
    /// Plays one fight from a reset state for at most 1000 turns; if neither side has won by then,
    /// the left side is reported as the winner.
    /// </summary>
    public BattleSide Simulate()
    {
        Reset();
        for (int i = 0; i < 1000; i++)
        {
            var winner = SimulateTurn();
            if (winner != null) return winner.Value;
        }

        return BattleSide.Left;
    }

    /// <summary>
    /// Returns (win rate, wins, simulations run), taken from the cache when the same battle and
    /// maxSims were computed before.
    /// </summary>
    public (double, int, int) CalcWinrate(int maxSims = 10000)
    {
        // Resetting first clears Round and Started, so the battle is hashed in its starting state
        // when used as the cache key.
        Reset();
        lock (battleCache)
        {
            if (battleCache.TryGet((this, maxSims), out var cached))
            {
                return cached;
            }    
        }
        var wins = 0;
        var sims = 0;
        const double Z = 1.645;
        while (sims < maxSims)
        {
            sims++;
            if (Simulate() == BattleSide.Left) wins++;

            var p = (double)wins / sims;
            // Early stopping is checked only after 4000 runs; from then on the margin is at most
            // about 1.645 * sqrt(0.25 / 4001), roughly 0.013, which is below 0.05, so the loop
            // ends after 4001 runs whenever maxSims is larger.
            if (sims > 4000)
            {
                if (Z * Math.Sqrt(p * (1.0 - p) / sims) <= 0.05)
                    break;
            }
            
        }

        // Leaves the battle in its reset state before it is stored as a key.
        Reset();
        var winrate = (double) wins / sims;
        var data = (winrate, wins, sims);
        lock (battleCache)
        {
            battleCache.Set((this, maxSims), data);    
        }
        return data;
    }

    private void Reset()
    {
        Round = 0;
        Left.Reset();
        Right.Reset();
        Started = null;
    }

    /// <summary>
    /// Plays one exchange and returns the winner once a team has no current fighter, otherwise
    /// null; the knockout of a last fighter is only reported by the next call.
    /// </summary>
    public BattleSide? SimulateTurn()
    {
        var leftFighter = Left.Current();
        if (leftFighter == null) return BattleSide.Right;
        var rightFighter = Right.Current();
        if (rightFighter == null) return BattleSide.Left;
        Round += 1;

        // Counters that differ mean one side brought in a fresh fighter, so both restart and the
        // pair is treated as a new duel.
        if (leftFighter.RoundsIn1v1 != rightFighter.RoundsIn1v1)
        {
            leftFighter.RoundsIn1v1 = 0;
            rightFighter.RoundsIn1v1 = 0;
        }
        leftFighter.RoundsIn1v1 += 1;
        rightFighter.RoundsIn1v1 += 1;
        BattleSide willStart;
        // After the first turn, the side that started the fight strikes first on odd rounds of the
        // current pairing and the other side on even rounds; for example, with Started Right and
        // RoundsIn1v1 at 2, continues is false and Left attacks.
        if (Started.HasValue)
        {
            var started = Started.Value;
            var continues = leftFighter.RoundsIn1v1 % 2 == 1;
            willStart = (continues, started) switch
            {
                (true, BattleSide.Left) or (false, BattleSide.Right) => BattleSide.Left,
                (true, BattleSide.Right) or (false, BattleSide.Left) => BattleSide.Right,
            };
        }
        else
        {
            // On the first turn only, a reaction boost on exactly one side wins the first strike;
            // otherwise a coin flip decides.
            var starter = (leftFighter.Equip.ReactionBoost, rightFighter.Equip.ReactionBoost) switch
            {
                (true, true) or (false, false) => Random.Shared.Next() % 2 == 0 ? BattleSide.Left : BattleSide.Right,
                (true, false) => BattleSide.Left,
                (false, true) => BattleSide.Right,
            };
            Started = starter;
            willStart = starter;
        }

        var (attacker, defender) = willStart switch
        {
            BattleSide.Left => (leftFighter, rightFighter),
            BattleSide.Right => (rightFighter, leftFighter)
        };
        attacker.RoundsStarted += 1;
        var turn = Round;
        switch (attacker.Class)
        {
            case ClassType.Warrior:
            case ClassType.Mage:
            case ClassType.Scout:
            case ClassType.DemonHunter:
            case ClassType.Paladin:
            case ClassType.PlagueDoctor:
                attack(attacker, defender, AttackType.Weapon, turn);
                break;
            case ClassType.Assassin:
                attack(attacker, defender, AttackType.Weapon, turn);
                attack(attacker, defender, AttackType.Offhand, turn);
                break;
            // Up to 15 weapon hits in one turn, stopping when the defender drops or on a coin flip
            // after each hit.
            case ClassType.Berserker:
                for (int i = 0; i < 15; i++)
                {
                    attack(attacker, defender, AttackType.Weapon, turn);
                    if (defender.CurrentHp <= 0) break;
                    if (Random.Shared.Next() % 2 == 0) break;
                }
                break;
            // On its own first turn against a non-mage, a war mage deals an extra hit sized from
            // its own max HP and the defender's class, capped at a third of the defender's max HP;
            // for example, attacker max HP 1000 against a warrior with 600 gives min(250, 200) =
            // 200.
            case ClassType.WarMage:
                if (attacker.RoundsStarted == 1 && defender.Class != ClassType.Mage)
                {
                    var selfdmg =  defender.Class switch
                    {
                        ClassType.Mage => 0,
                        ClassType.Bard => attacker.MaxHp / 10,
                        ClassType.Scout or ClassType.Assassin or ClassType.Berserker or ClassType.DemonHunter or ClassType.Necromancer or ClassType.PlagueDoctor => attacker.MaxHp / 5,
                        ClassType.Warrior or ClassType.WarMage or ClassType.Druid => attacker.MaxHp / 4,
                        ClassType.Paladin => (long)(attacker.MaxHp / 3.3333333333333333333333333333333333333333),
                    };
                    var truedmg = Math.Min(selfdmg, defender.MaxHp / 3);
                    DoDamage(attacker, defender, truedmg);
                }
                attack(attacker, defender, AttackType.Weapon, turn);
                break;
            case ClassType.Druid:
                // Outside bear form, a swoop comes before the weapon hit with a chance of 0.15
                // plus 0.05 per earlier swoop (2 swoops give 0.25), and the count is capped at 7;
                // rewriting the effect afterwards with Bear false ends any bear form gained while
                // defending.
                if (attacker.ClassEffect is not DruidClassEffect { Bear: true })
                {                    
                    var swoops = attacker.ClassEffect?.DruidSwoops() ?? 0;
                    var chance = 0.15 + swoops * 5.0 / 100.0;
                    if (defender.Class != ClassType.Mage && Random.Shared.NextDouble() <= chance)
                    {
                        attack(attacker, defender, AttackType.Swoop, turn);
                        attacker.ClassEffect = new DruidClassEffect { Bear = false, Swoops = Math.Min(swoops + 1, 7) };
                    }
                }
                attack(attacker, defender, AttackType.Weapon, turn);
                attacker.ClassEffect = new DruidClassEffect { Bear = false, Swoops = attacker.ClassEffect?.DruidSwoops() ?? 0 };
                
                break;
            case ClassType.Bard:
                // A new harp effect is rolled on the attacker's 1st, 5th, 9th and later turns in
                // that pattern: Bad or Medium for 3 turns with one chance in four each, Good for 4
                // turns with two chances in four.
                if (attacker.RoundsStarted % 4 == 1)
                {
                    var randomEffect = Random.Shared.Next(0, 4);
                    var (newHarpQuality, remaining) = randomEffect switch
                    {
                        0 => (HarpQuality.Bad, 3),
                        3 => (HarpQuality.Medium, 3),
                        _ => (HarpQuality.Good, 4),
                    };
                    attacker.ClassEffect = new BardClassEffect{Quality = newHarpQuality, Remaining = remaining};
                }
                attack(attacker, defender, AttackType.Weapon, turn);
                if (attacker.ClassEffect is BardClassEffect bce)
                {
                    bce.Remaining = Math.Max(bce.Remaining - 1, 0);
                }
                break;
            case ClassType.Necromancer:
                // Without a live minion and against a non-mage, a coin flip summons a random
                // minion, which attacks at once instead of the weapon; otherwise a live minion
                // attacks before the weapon hit.
                var hasMinion = attacker.ClassEffect is NecromancerClassEffect n && n.Remaining > 0;
                if (!hasMinion && defender.Class != ClassType.Mage && Random.Shared.Next() % 2 != 0)
                {
                    var (newMinion, remaining) = Random.Shared.Next(0, 3) switch
                    {
                        0 => (Minion.Skeleton, 3),
                        1 => (Minion.Hound, 2),
                        _ => (Minion.Golem, 4),
                    };
                    attacker.ClassEffect = new NecromancerClassEffect{Typ = newMinion, Remaining = remaining, Revived = 0};
                    attack(attacker, defender, AttackType.Minion, turn);
                }
                else
                {
                    if (hasMinion) attack(attacker, defender, AttackType.Minion, turn);
                    attack(attacker, defender, AttackType.Weapon, turn);
                }
                // Each turn with a minion uses up one remaining turn, but a skeleton can be
                // revived up to twice on a coin flip, which sets Remaining to 1 instead.
                if (attacker.ClassEffect is NecromancerClassEffect useEffect)
                {
                    if (useEffect.Remaining > 0)
                    {
                        var dontDecrement = false;
                        if (useEffect.Typ == Minion.Skeleton)
                        {
                            if (useEffect.Revived < 2 && Random.Shared.Next() % 2 == 0)
                            {
                                useEffect.Revived += 1;
                                dontDecrement = true;
                            }
                        }
                        if (dontDecrement) useEffect.Remaining = 1;
                        else useEffect.Remaining -= 1;
                    }
                }
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(attacker), attacker.Class, null);
        }

        // Only the defender's team advances to its next fighter.
        if (defender.CurrentHp <= 0)
        {
            switch (willStart)
            {
                case BattleSide.Left:
                    Right.CurrentFighterPos += 1;
                    break;
                case BattleSide.Right:
                    Left.CurrentFighterPos += 1;
                    break;
            }
        }

        return null;
    }

    /// <summary>
    /// Subtracts damage; a demon hunter brought to zero or below may revive, with chances of 0.44,
    /// 0.33, 0.22 and 0.11 for its first four revivals, at 0.9, 0.8, 0.7 and 0.6 of max HP, and a
    /// fifth knockout is final; for example, after one revival a roll of 0.3 restores 0.8 of max
    /// HP.
    /// </summary>
    private void DoDamage(BattleFighter from, BattleFighter to, long damage)
    {
        if (damage == 0) return;
        to.CurrentHp -= damage;
        if (to.CurrentHp > 0) return;
        if (to.ClassEffect is not DemonHunterClassEffect dce) return;
        var (chance, modifier) = dce.Revived switch
        {
            0 => (0.44, 0.9),
            1 => (0.33, 0.8),
            2 => (0.22, 0.7),
            3 => (0.11, 0.6),
            _ => (0.00, 0.00)
        };
        if (chance == 0) return;
        if (Random.Shared.NextDouble() >= chance) return;
        to.CurrentHp = (long)(modifier * to.MaxHp);
        dce.Revived += 1;
    }

    /// <summary>
    /// Works out and applies one hit; against non-mage attackers the defender may first avoid it: a
    /// druid turns bear with chance 0.35, a scout or assassin dodges on a coin flip, and a
    /// non-companion warrior blocks with the percentage in the first value of its offhand.
    /// </summary>
    private void attack(BattleFighter attacker, BattleFighter defender, AttackType attackType, int turn)
    {
        if (defender.CurrentHp <= 0) return;
        if (attacker.Class != ClassType.Mage)
        {
            if (defender.Class == ClassType.Druid && Random.Shared.NextDouble() <= 0.35)
            {
                defender.ClassEffect = new DruidClassEffect
                    { Bear = true, Swoops = defender.ClassEffect?.DruidSwoops() ?? 0 };
                return;
            }

            if (defender.Class is ClassType.Scout or ClassType.Assassin)
            {
                if (Random.Shared.Next() % 2 == 0) return;
            }

            if (defender is { Class: ClassType.Warrior, IsCompanion: false, Equip.Offhand.Item1: var chance } &&
                chance / 100.0 > Random.Shared.NextDouble())
                return;
        }

        var mainAttr = attacker.Class.MainClassType().MainAttribute();
        var skill = attacker.Attributes[mainAttr];
        // Takes the larger of half the attacker's main skill or that skill minus half the
        // defender's, per ten points; for example, 1000 against 600 gives max(500, 700) / 10 = 70,
        // a factor of 71.
        var bonus = 1.0 + Math.Max(skill / 2, skill - defender.Attributes[mainAttr] / 2) / 10.0;
        var element = 1.0;
        // Each element where the attacker is higher adds the difference; elements where the
        // defender is higher subtract nothing.
        foreach (var e in Enum.GetValues<Element>())
        {
            var elemAtk = attacker.Equip.ElementDmg[e];
            var elemDef = defender.Equip.ElementDmg[e];
            if (elemAtk > elemDef)
                element += elemAtk - elemDef;
        }

        // Reduction is effective armor over attacker level as a percentage, capped by the defender
        // class; for example, armor 5000 at level 100 gives 0.5 before the cap, and mage attacks
        // ignore armor entirely.
        var armor = defender.Equip.Armor * defender.Class.ArmorFactor();
        var maxReduction = defender.Class.MaxDamageReduction();
        var reduction = attacker.Class == ClassType.Mage
            ? 1.0
            : 1.0 - Math.Min(armor / attacker.Level / 100.0, maxReduction);
        // Harp, minion and swoop multipliers each depend on the attacker's current class effect;
        // otherwise the value stays at 1. A harp effect with no turns remaining adds nothing.
        double extraBonus = 1;
        if (attacker.ClassEffect is BardClassEffect { Remaining: > 0 } bce && defender.Class != ClassType.Mage)
        {
            extraBonus = bce.Quality switch
            {
                HarpQuality.Bad => 1.2,
                HarpQuality.Medium => 1.4,
                HarpQuality.Good => 1.6,
            };
        }
        
        if (attacker.ClassEffect is NecromancerClassEffect nce && attackType == AttackType.Minion)
        {
            extraBonus = nce.Typ switch
            {
                Minion.Skeleton => 1.25,
                Minion.Hound => 2.0,
                Minion.Golem => 1.0,
            };
        }

        if (attacker.ClassEffect is DruidClassEffect && attackType == AttackType.Swoop)
        {
            extraBonus = 1.8;
        }

        // Adds 1/6 per round after the first, so round 4 gives 1.5.
        var levelBonus = 1.0 + Math.Max(turn - 1, 0) / 6.0;
        var damage_bonus = bonus * attacker.PortalDmgBonus * element * reduction *
                           attacker.Class.DamageFactor(defender.Class) * levelBonus * extraBonus;
        static long calcDamage(int weapon_dmg, double damage_bonus) => (long)(weapon_dmg * damage_bonus);
        (int weaponMin, int weaponMax) = attackType == AttackType.Offhand ? attacker.Equip.Offhand : attacker.Equip.Weapon;
        var minWeaponDamage = calcDamage(weaponMin, damage_bonus);
        var maxWeaponDamage = calcDamage(weaponMax, damage_bonus);
        var weaponDamage = Random.Shared.NextInt64(minWeaponDamage, maxWeaponDamage + 1);
        // Crit chance is five times luck over twice the defender level, as a percentage capped at
        // 0.5; luck 200 against level 100 gives 0.05, and the bear or hound bonuses below are
        // added after the cap.
        var critChance = Math.Min((attacker.Attributes[Skilltype.Luck] * 5.0) / (defender.Level * 2) / 100, 0.5);
        var critMulti = 2.0;
        if (attacker.ClassEffect is DruidClassEffect { Bear: true})
        {
            critChance += 0.1;
            critMulti += 2.0;
        } else if (attacker.ClassEffect is NecromancerClassEffect { Typ: Minion.Hound })
        {
            critChance += 0.1;
            critMulti += 0.5;
        }
        
        if (Random.Shared.NextDouble() <= critChance)
        {
            // Extra crit damage raises the multiplier by 0.05, for example 2.05 instead of 2.
            if (attacker.Equip.ExtraCritDmg) critMulti += 0.05;
            weaponDamage = (long)(weaponDamage * critMulti);
        }

        DoDamage(attacker, defender, weaponDamage);
    }
}
