/*
 * Builds the server command that buys a new offer in a shop: the weapon store is shop 3, the charm
 * store shop 4.
 */
namespace TorleLix.Common;

public sealed record BrowseShopCommand(bool IsWeaponStore) : Command("PlayerNewWares", IsWeaponStore ? "3" : "4");
