/*
 * Kind of a gem, one bit each so that a set of wanted kinds can be tested with HasFlag. None is an
 * empty socket; Nothing is the same value, read as "no real gem". Member names are resource keys.
 */
namespace TorleLix.Common;

[Flags]
public enum GemType
{
    None = 0,
    Nothing = None,
    Unknown = 1 << 0,
    Strength = 1 << 1,
    Dexterity = 1 << 2,
    Intelligence = 1 << 3,
    Constitution = 1 << 4,
    Luck = 1 << 5,
    All = 1 << 6,
    Legendary = 1 << 7
}
