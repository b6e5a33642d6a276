/*
 * Kind of a daily quest; Undefined for a slot without a quest.
 */
namespace TorleLix.Common;

public enum DailyQuestType
{
    Undefined
}
