/*
 * Builds the server command that replays the guild fight of a combat-log mail; the other guild is
 * kept with the command for the reader of the answer.
 */
namespace TorleLix.Common;

public sealed record ReliveGuildFightCommand(long MailIndex, Guild Other) : Command("GroupFightReplay", MailIndex.ToString());
