/*
 * Builds the server command that sells the item at a bag slot to the shop; ForGold is false to
 * throw it away instead.
 */
namespace TorleLix.Common;

public sealed record SellCommand(BagPosition Position, bool ForGold) : Command("PlayerItemSell", $"{ICommand.ItemPos(Position)}/{(ForGold ? 1 : 0)}");
