/*
 * The two mail pages the server lists separately: messages and combat logs.
 */
namespace TorleLix.Common;

public enum MailType
{
    Message,
    Combat
}
