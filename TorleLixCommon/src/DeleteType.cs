/*
 * Which mails MailBox.deleteAll removes.
 */
namespace TorleLix.Common;

public enum DeleteType
{
    All,
    AllFights,
    WonFights,
    LostFights,
    GuildInvites,
    Read,
    AllSF
}
