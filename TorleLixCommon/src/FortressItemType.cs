/*
 * Fortress resources, one bit each so that the gather setting can hold any set of them. Their
 * position in the server's three-wide resource blocks comes from FortressItem.getIntFromEnum.
 */
namespace TorleLix.Common;

[Flags]
public enum FortressItemType
{
    None = 0,
    Wood = 1 << 0,
    Stone = 1 << 1,
    Experience = 1 << 2
}
