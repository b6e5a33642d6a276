/*
 * An item record of the potion type whose model is above the potion range; it is a resource, so
 * its position is Resource and it can't be worn or drunk.
 */
namespace TorleLix.Common;

public class ResourceItem : Item
{
    public ResourceItem(long[] data) : base(data)
    {
        Position = ItemType.Resource;
    }
}
