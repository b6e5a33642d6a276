/*
 * Builds the server command that attacks the current fortress enemy with the given soldiers.
 */
namespace TorleLix.Common;

public sealed record FortressStartPlayerFightCommand(int Soldiers) : Command("FortressAttack", Soldiers.ToString());
