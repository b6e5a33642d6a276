/*
 * Result of leasing a mount: done, or why not.
 */
namespace TorleLix.Common;

public enum BuyMountError
{
    None,
    NotEnoughMushrooms,
    NotEnoughGold,
    Other
}
