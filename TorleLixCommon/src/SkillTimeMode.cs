/*
 * When an account spends gold on attributes: after each quest, before the city guard, or (None)
 * as the older skill flags say. Tested with HasFlag.
 */
namespace TorleLix.Common;

[Flags]
public enum SkillTimeMode
{
    None = 0,
    AfterEachQuest = 1,
    BeforeCityGuard = 2
}
