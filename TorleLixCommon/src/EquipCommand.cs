/*
 * Builds the server command that moves an item (or gem, or potion) from a bag slot onto the
 * character: equipment bag 1, the slot of Target or else of the item's own type, followed by the
 * item's identity so that the server can check it is the item meant.
 */
namespace TorleLix.Common;

public sealed record EquipCommand(BagPosition From, Item Item, ItemType Target = ItemType.None)
    : Command("PlayerItemMove",
        $"{ICommand.ItemPos(From)}/1/{ICommand.PlayerPosition(Target == ItemType.None ? Item.Position : Target)}/{ICommand.ItemMoveIdent(Item)}");
