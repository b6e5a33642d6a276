/*
 * Builds the server command that keeps the report of the last fight.
 */
namespace TorleLix.Common;

public sealed record StoreLastFightCommand() : Command("PlayerFightSave");
