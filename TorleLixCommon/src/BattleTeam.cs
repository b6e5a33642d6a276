/*
 * Keeps an ordered list of fighters with a cursor to the one currently fighting. Equality and
 * hashing are order-sensitive and cover the cursor and every fighter.
 */
namespace TorleLix.Common;

public sealed class BattleTeam
{
    public int CurrentFighterPos;

    public List<BattleFighter> Fighters;

    public BattleTeam(params List<BattleFighter> fighters)
    {
        Fighters = fighters;
    }

    public override int GetHashCode()
    {
        HashCode hashCode = default(HashCode);
        hashCode.Add(CurrentFighterPos);
        foreach (BattleFighter fighter in Fighters)
        {
            hashCode.Add(fighter);
        }

        return hashCode.ToHashCode();
    }

    public override bool Equals(object? obj)
    {
        if (obj is BattleTeam battleTeam && CurrentFighterPos == battleTeam.CurrentFighterPos && Fighters.Count == battleTeam.Fighters.Count)
        {
            return !Fighters.Select((BattleFighter a, int pos) => new { a, pos }).Any(a => !Equals(battleTeam.Fighters[a.pos], a.a));
        }

        return false;
    }

    /// <summary>
    /// Returns null once the cursor has moved past the last fighter, for example position 3 in a
    /// team of three.
    /// </summary>
    public BattleFighter? Current()
    {
        if (CurrentFighterPos >= Fighters.Count)
        {
            return null;
        }

        return Fighters[CurrentFighterPos];
    }

    /// <summary>
    /// Moves the cursor back to the first fighter and resets each fighter's battle state.
    /// </summary>
    public void Reset()
    {
        CurrentFighterPos = 0;
        foreach (BattleFighter fighter in Fighters)
        {
            fighter.Reset();
        }
    }
}
