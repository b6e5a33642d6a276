/*
 * Builds the server command that starts a gem search in the gem mine.
 */
namespace TorleLix.Common;

public sealed record FortressGemStoneStartCommand() : Command("FortressGemStoneSearch");
