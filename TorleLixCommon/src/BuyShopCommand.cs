/*
 * Builds the server command that moves the item in a shop slot (weapon store 3, charm store 4) to a
 * bag slot.
 */
namespace TorleLix.Common;

public sealed record BuyShopCommand(bool IsWeaponStore, ShopPosition From, BagPosition To)
    : Command("PlayerItemMove", $"{(IsWeaponStore ? 3 : 4)}/{From.RawIndex + 1}/{ICommand.ItemPos(To)}");
