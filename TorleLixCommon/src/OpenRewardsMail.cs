/*
 * Builds the server command that opens the reward mail at Index, sending text such as
 * RewardedMailView:3.
 */
namespace TorleLix.Common;

public sealed record OpenRewardsMail(long Index) : Command($"RewardedMailView:{Index}");
