/*
 * Builds the server command that takes the reward from the mail at Index.
 */
namespace TorleLix.Common;

public sealed record ClaimRewardsMail(long Index) : Command($"MailTakeReward:{Index}");
