/*
 * Builds the server command that opens the dungeon screen, which refreshes the dungeon data.
 */
namespace TorleLix.Common;

public sealed record OpenDungeonCommand() : Command("PlayerDungeonOpen");
