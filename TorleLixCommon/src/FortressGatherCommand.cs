/*
 * Builds the server command that gathers a fortress resource (1 wood, 2 stone, 3 experience).
 */
namespace TorleLix.Common;

public sealed record FortressGatherCommand(FortressItemType Item) : Command("FortressGather", FortressItem.getIntFromEnum(Item).ToString());
