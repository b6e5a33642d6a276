/*
 * Builds the server command that looks a player up by name or by numeric id; the answer carries the
 * player's data.
 */
namespace TorleLix.Common;

public sealed record CharacterCommand(string NameOrId) : Command("PlayerLookAt", NameOrId.GetSFEncString());
