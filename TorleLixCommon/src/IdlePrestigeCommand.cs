/*
 * Builds the server command that sacrifices the idle game for runes.
 */
namespace TorleLix.Common;

public sealed record IdlePrestigeCommand() : Command("IdlePrestige");
