/*
 * Builds the server command that moves an item (or gem) from a bag slot onto a tower companion:
 * the warrior's equipment is bag 101, the mage's 102, the scout's 103; the slot is that of Target
 * or else of the item's own type, followed by the item's identity.
 */
namespace TorleLix.Common;

public sealed record EquipCompanionCommand(BagPosition From, ClassType Companion, Item Item, ItemType Target = ItemType.None)
    : Command("PlayerItemMove",
        $"{ICommand.ItemPos(From)}/{Companion switch { ClassType.Warrior => 101, ClassType.Mage => 102, ClassType.Scout => 103 }}/{ICommand.PlayerPosition(Target == ItemType.None ? Item.Position : Target)}/{ICommand.ItemMoveIdent(Item)}");
