/*
 * Builds the server command that claims the event task reward at Index, with a fixed trailing 0
 * argument.
 */
namespace TorleLix.Common;

public sealed record CollectEventTaskReward(int Index) : Command($"EventTaskClaimReward:{Index},0");
