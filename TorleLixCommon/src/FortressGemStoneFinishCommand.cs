/*
 * Builds the server command that finishes the gem search, paying the given mushrooms to skip the
 * rest of the time (0 when it is already done); the answer tells what was found.
 */
namespace TorleLix.Common;

public sealed record FortressGemStoneFinishCommand(int Mushrooms) : Command("FortressGemStoneSearchFinish", Mushrooms.ToString());
