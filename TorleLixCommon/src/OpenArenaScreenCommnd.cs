/*
 * Builds the server command that opens the arena, which offers new opponents.
 */
namespace TorleLix.Common;

public sealed record OpenArenaScreenCommnd() : Command("PlayerArenaEnemy");
