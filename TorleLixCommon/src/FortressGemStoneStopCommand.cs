/*
 * Builds the server command that aborts the running gem search.
 */
namespace TorleLix.Common;

public sealed record FortressGemStoneStopCommand() : Command("FortressGemStoneSearchCancel");
