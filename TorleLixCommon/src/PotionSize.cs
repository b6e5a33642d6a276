/*
 * Size of a potion, ordered from small to large so sizes can be compared.
 */
namespace TorleLix.Common;

public enum PotionSize
{
    Small,
    Medium,
    XXL
}
