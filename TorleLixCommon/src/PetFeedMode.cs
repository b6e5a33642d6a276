/*
 * Which pets get fed: none, by level, by index, or by the per-element priority lists.
 */
namespace TorleLix.Common;

public enum PetFeedMode
{
    None,
    LowestLevel,
    HighestLevel,
    HighestIndex,
    PriorityList
}
