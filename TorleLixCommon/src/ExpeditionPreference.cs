/*
 * Which of the offered expeditions is taken: the shortest, the longest, or by the type priority
 * list; Item leaves equal costs to the type priority.
 */
namespace TorleLix.Common;

public enum ExpeditionPreference
{
    Item,
    Short,
    Long,
    Type
}
