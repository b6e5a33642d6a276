/*
 * Builds the server command that joins the guild's next attack.
 */
namespace TorleLix.Common;

public sealed record JoinAttackCommand() : Command("GroupReadyAttack");
