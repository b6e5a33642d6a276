/*
 * Builds the server command that picks the 1-based choice of the running expedition stage.
 */
namespace TorleLix.Common;

public sealed record ExpeditionPickEncounterCommand(int Index) : Command("ExpeditionProceed", Index.ToString());
