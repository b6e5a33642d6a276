/*
 * The items a fighter wears, one entry per equipment slot. Every slot is present from the start
 * and holds null while empty, so any slot can be read and enumerating the map also visits the
 * empty ones (BattleFighter gives unarmed damage for an empty weapon slot).
 */
namespace TorleLix.Common;

public class Equipment : Dictionary<ItemEquipPos, Item?>
{
    public Equipment()
    {
        foreach (var slot in Enum.GetValues<ItemEquipPos>().Distinct())
        {
            this[slot] = null;
        }
    }

    /// <summary>
    /// A new map with the same items, so equipping on the copy leaves this one unchanged.
    /// </summary>
    public Equipment Clone()
    {
        var copy = new Equipment();
        foreach (var (slot, item) in this)
        {
            copy[slot] = item;
        }
        return copy;
    }

    /// <summary>
    /// Sums the values (percentages) of every worn rune of the given type.
    /// </summary>
    public int TotalRuneBonus(RuneType type) =>
        Values.Where(item => item?.Rune != null && item.Rune.RuneType == type).Sum(item => item!.Rune.Value);
}
