/*
 * Kind of a reward mail (server codes 10, 11, 12; anything else is a generic delivery).
 */
namespace TorleLix.Common;

public enum ClaimableMailType
{
    Coupon,
    SupermanDelivery,
    TwitchDrop,
    GenericDelivery
}
