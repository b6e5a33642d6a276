/*
 * How the bot sends its log notifications at the notification interval: by e-mail, or not at all.
 */
namespace TorleLix.Common;

public enum NotifyType
{
    None,
    Email
}
