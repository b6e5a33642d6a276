/*
 * An expedition step that offers rewards to choose from, in the server's order (choice 1 is the
 * first).
 */
namespace TorleLix.Common;

public class ExpeditionRewardStage(IEnumerable<ExpeditionReward> rewards) : ExpeditionStage
{
    public IEnumerable<ExpeditionReward> Rewards { get; } = rewards;
}
