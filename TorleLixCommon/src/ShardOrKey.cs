/*
 * Reads a key, shard or bag item from raw item data and, by its model number, reclassifies its
 * item type and flags the shadow-key range.
 */
namespace TorleLix.Common;

public class ShardOrKey : Item
{
    public int Piece
    {
        get;
        set;
    }
    public bool IsShadowKey { get; private set; }
    
    public ShardOrKey(long[] data) : base(data)
	{
		Piece = OrigModel - 29;
		// The arms are tested in order, so 10000 becomes EpicItemBag before the ">= 67" arm can
		// catch it. Unlisted models keep the type set by the base class.
		Position = OrigModel switch
		{
			(>= 1 and <= 11) or 17 or 19 or 22 => ItemType.Dungeonkey,
			20 => ItemType.ToiletKey,
			10000 => ItemType.EpicItemBag,
			(>= 51 and <= 64) or >= 67 => ItemType.Dungeonkey,
			_ => Position
		};
		IsShadowKey = OrigModel is (>= 51 and <= 64) or (>= 67 and not 10000);
	}
}
