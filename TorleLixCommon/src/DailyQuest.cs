/*
 * Holds one daily quest's type, progress counter, target, experience and date, and derives from
 * counter and target whether the reward can be claimed.
 */
namespace TorleLix.Common;

public class DailyQuest
{
    public DailyQuest(DailyQuestType type, int target, DateTime date, int counter, int experience)
    {
        QuestType = type;
        QuestCounter = counter;
        QuestExperience = experience;
        QuestDate = date;
        QuestTarget = target;
    }

    public DailyQuestType QuestType { get; private set; }

    public long QuestCounter { get; private set; }

    /// <summary>
    /// Ready only when the counter exactly reaches a nonzero target: 5 of 5 is ready, 6 of 5 is
    /// not.
    /// </summary>
    public bool RewardReady => QuestCounter == QuestTarget && QuestTarget != 0;

    public bool QuestDone => QuestCounter > 0 && QuestTarget == 0;

    public long QuestExperience { get; private set; }

    public DateTime QuestDate { get; private set; }

    public int QuestTarget { get; private set; }

    /// <summary>
    /// A check mark appears when the quest is ready, or when the target is zero and the type is
    /// defined or the counter is positive; otherwise X. Progress such as (3 / 5) follows unless the
    /// quest is ready or the target is zero.
    /// </summary>
    public override string ToString()
    {
        return
        $"{(RewardReady || (this.QuestType != DailyQuestType.Undefined && this.QuestTarget == 0) || (this.QuestCounter > 0 && this.QuestTarget == 0) ? " ✓" : " X")}" +
        $"{(QuestTarget != 0 && !RewardReady ? $" ({QuestCounter} / {QuestTarget})" : "")}";
    }
}
