/*
 * Builds the server command that deletes the mail at MailIndex.
 */
namespace TorleLix.Common;

public sealed record DeleteMailCommand(long MailIndex) : Command("PlayerMessageDelete", MailIndex.ToString());
