/*
 * One reward offered at an expedition's reward step.
 */
namespace TorleLix.Common;

public class ExpeditionReward(RewardType type)
{
    public RewardType Type { get; } = type;
}
