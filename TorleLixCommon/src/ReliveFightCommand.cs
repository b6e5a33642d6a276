/*
 * Builds the server command that replays the arena fight of a combat-log mail.
 */
namespace TorleLix.Common;

public sealed record ReliveFightCommand(long MailIndex) : Command("PlayerCombatLogView", MailIndex.ToString());
