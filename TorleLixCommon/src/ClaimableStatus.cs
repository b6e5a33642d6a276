/*
 * State of a reward mail (server codes 0, 1, 2).
 */
namespace TorleLix.Common;

public enum ClaimableStatus
{
    Unread,
    Read,
    Claimed
}
