/*
 * An expedition step that offers encounters to choose from, in the server's order (choice 1 is
 * the first).
 */
namespace TorleLix.Common;

public class ExpeditionEncounterStage(IList<ExpeditionEncounter> encounters) : ExpeditionStage
{
    public IList<ExpeditionEncounter> Encounters { get; } = encounters;
}
