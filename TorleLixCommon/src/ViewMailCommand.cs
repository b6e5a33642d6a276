/*
 * Builds the server command that reads the mail at MailIndex; the answer carries its text.
 */
namespace TorleLix.Common;

public sealed record ViewMailCommand(long MailIndex) : Command("PlayerMessageView", MailIndex.ToString());
