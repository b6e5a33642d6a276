/*
 * Builds the server command that asks for the current state without doing anything.
 */
namespace TorleLix.Common;

public sealed record PollCommand() : Command("Poll");
