/*
 * Quality of a bard's harp effect; Battle turns it into a damage multiplier.
 */
namespace TorleLix.Common;

public enum HarpQuality
{
    Bad,
    Medium,
    Good
}
