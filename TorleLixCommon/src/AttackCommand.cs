/*
 * Builds the server command that attacks a player in the arena by name.
 */
namespace TorleLix.Common;

public sealed record AttackCommand(string PlayerName) : Command("PlayerArenaFight", PlayerName.GetSFEncString());
