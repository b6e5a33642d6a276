/*
 * Reads a weapon from raw item data: its damage range sits in the sixth and seventh values, the
 * fields that hold a shield's block chance. Clone scales the range for the weakened baseline.
 */
namespace TorleLix.Common;

public class Weapon : Item
{
    public int MinDmg { get; set; }

    public int MaxDmg { get; set; }

    public Weapon(long[] data) : base(data)
    {
        MinDmg = (int)data[5];
        MaxDmg = (int)data[6];
    }
}
