/*
 * Builds the server command that marks (keeps) or unmarks a combat-log mail.
 */
namespace TorleLix.Common;

public sealed record MarkCombatLogCommand(long MailIndex, bool Mark) : Command("PlayerCombatLogMark", $"{MailIndex}/{(Mark ? 1 : 0)}");
