/*
 * Kind of an achievement, as the server codes it (key of Achievements.AchievementList).
 */
namespace TorleLix.Common;

public enum AchievementType
{
}
