/*
 * One encounter offered on an expedition floor: the thing it brings and the heroism it gives.
 */
namespace TorleLix.Common;

public class ExpeditionEncounter(ExpeditionThing type, int heroism)
{
    public ExpeditionThing Type { get; } = type;

    public int Heroism { get; } = heroism;
}
