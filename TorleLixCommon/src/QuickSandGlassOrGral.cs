/*
 * A pack of quicksand glasses (or a grail) as offered in the charm store. Like other stack items it
 * carries its count in the armour field, which is therefore moved to Amount and cleared.
 */
namespace TorleLix.Common;

public class QuickSandGlassOrGral : Item
{
    public QuickSandGlassOrGral(long[] data) : base(data)
    {
        Amount = Armor;
        Armor = 0;
    }

    public int Amount { get; }
}
