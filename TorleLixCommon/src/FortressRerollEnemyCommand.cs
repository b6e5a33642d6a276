/*
 * Builds the server command that picks a new fortress enemy: Override pays for a reroll before the
 * free one, and a combat-log mail index (0 for none) takes that log's attacker as the enemy.
 */
namespace TorleLix.Common;

public sealed record FortressRerollEnemyCommand(bool Override, long MailIndex)
    : Command("FortressEnemy", $"{(Override ? 1 : 0)}/{MailIndex}");
