/*
 * Holds the account's achievements keyed by type and reports how many exist and how many have been
 * achieved.
 */
namespace TorleLix.Common;

public class Achievements(Account acc) : GameElement("Achievements", acc)
{
    public Dictionary<AchievementType, Achievement> AchievementList { get; private set; } = [];

    public int TotalCount => AchievementList.Count;
    public int OwnedCount => AchievementList.Count(a => a.Value.Achieved);
}
