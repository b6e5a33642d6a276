/*
 * Kind of a mail. Mail maps the server codes: a real message is 0, a message with code c is
 * 20 + c, an arena log is 6 + its result flag (1 = won), a guild fight log 26 + its result flag, and
 * other combat-log types keep their raw code (9 = fortress attack that can be countered, 10 = one
 * that can't).
 */
namespace TorleLix.Common;

public enum MessageType
{
    Normal = 0,
    LostFight = 6,
    WonFight = 7,
    FortressDefenseNoPossibleAttack = 10,
    GuildInvite = 21,
    GuildKick = 22,
    GuildDeleted = 23,
    LostGuildFight = 26,
    WonGuildFight = 27
}
