/*
 * Outcome of starting a guild fight or a guild raid. Ok means the fight is planned; each other
 * member names the reason the server refused it.
 */
namespace TorleLix.Common;

public enum StartFightResult
{
    Ok,
    ERR_GUILD_FIGHT_TOO_EXPENSIVE,
    ERR_NO_PERMISSION,
    ERR_GUILD_ALREADY_UNDER_ATTACK,
    ERR_GUILD_NOT_FOUND,
    ERR_UNKNOWN
}
