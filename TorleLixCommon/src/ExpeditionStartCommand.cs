/*
 * Builds the server command that starts the offered expedition at the 1-based Index.
 */
namespace TorleLix.Common;

public sealed record ExpeditionStartCommand(int Index) : Command("ExpeditionStart", Index.ToString());
