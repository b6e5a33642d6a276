/*
 * Builds the server command that joins the guild's next defense.
 */
namespace TorleLix.Common;

public sealed record JoinDefenseCommand() : Command("GroupReadyDefense");
