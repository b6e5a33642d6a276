/*
 * Kind of a server answer. None is an answer without error, Unknown an error the bot has no name
 * for; the ERR_ members are the errors the bot reacts to, named after the server's error text
 * ("inventory full" or "INVENTORY_FULL" is ERR_INVENTORY_FULL, see Response.ErrorType).
 * ERR_SESSION_EXPIRED ("SESSION_EXPIRED") means the server no longer accepts the session.
 */
namespace TorleLix.Common;

public enum ResponseType
{
    None,
    Unknown,
    ERR_INVENTORY_FULL,
    ERR_INVENTORY_FULL_2,
    ERR_NO_MORE_DISMANTLE_TODAY,
    ERR_NEED_HIGHER_GUILD,
    ERR_NEED_HIGHER_FORTRESS_OR_HEART,
    ERR_NEED_HIGHER_MAGETOWER,
    ERR_LOGIN_FAILED_OR_PLAYERNOTFOUND,
    ERR_TOO_SOON,
    ERR_SESSION_EXPIRED
}
