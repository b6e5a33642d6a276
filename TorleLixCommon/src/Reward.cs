/*
 * One reward of a task chest: its kind, decoded from the server's reward code, and the amount.
 */
namespace TorleLix.Common;

public readonly struct Reward(long typeCode, long amount)
{
    public RewardType Type { get; } = RewardTypeExtensions.ParseReward(typeCode);

    public long Amount { get; } = amount;
}
