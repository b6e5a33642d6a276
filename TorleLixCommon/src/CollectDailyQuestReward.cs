/*
 * Builds the server command that claims the daily task reward at Index, with a fixed trailing 0
 * argument.
 */
namespace TorleLix.Common;

public sealed record CollectDailyQuestReward(int Index) : Command($"DailyTaskClaim:{Index},0");
