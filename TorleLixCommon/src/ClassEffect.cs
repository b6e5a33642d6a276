/*
 * Holds the class-specific state a fighter carries during a fight, with one sealed subclass per
 * class that has such state. Each subclass compares and hashes by its own public fields and equals
 * only an instance of the same subclass. As a result, two effects with identical counters compare
 * as the same inside fighter and team equality.
 */
using System.Runtime.CompilerServices;

namespace TorleLix.Common;

public abstract class ClassEffect
{
    /// <summary>
    /// Returns the druid swoop count, or 0 when this effect belongs to any other class.
    /// </summary>
    public int DruidSwoops()
    {
        return (this as DruidClassEffect)?.Swoops ?? 0;
    }
}

internal sealed class DruidClassEffect : ClassEffect
{
    public bool Bear;

    public int Swoops;

    /// <summary>
    /// The fields are public and mutable, so changing one after the effect is placed in a hashed
    /// collection changes its hash.
    /// </summary>
    public override bool Equals(object? obj)
    {
        if (obj is DruidClassEffect druidClassEffect)
        {
            return Bear == druidClassEffect.Bear && Swoops == druidClassEffect.Swoops;
        }

        return false;
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(Bear, Swoops);
    }
}

internal sealed class BardClassEffect : ClassEffect
{
    public HarpQuality Quality;

    public int Remaining;

    public override bool Equals(object? obj)
    {
        if (obj is BardClassEffect bardClassEffect)
        {
            return Quality == bardClassEffect.Quality && Remaining == bardClassEffect.Remaining;
        }

        return false;
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(Quality, Remaining);
    }
}

internal sealed class NecromancerClassEffect : ClassEffect
{
    public Minion Typ;

    public int Revived;

    public int Remaining;

    public override bool Equals(object? obj)
    {
        if (obj is NecromancerClassEffect necromancerClassEffect)
        {
            return Typ == necromancerClassEffect.Typ && Revived == necromancerClassEffect.Revived && Remaining == necromancerClassEffect.Remaining;
        }

        return false;
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(Typ, Revived, Remaining);
    }
}

internal sealed class DemonHunterClassEffect : ClassEffect
{
    public int Revived;

    public override bool Equals(object? obj)
    {
        if (obj is DemonHunterClassEffect demonHunterClassEffect)
        {
            return Revived == demonHunterClassEffect.Revived;
        }

        return false;
    }

    public override int GetHashCode()
    {
        return Revived.GetHashCode();
    }
}
