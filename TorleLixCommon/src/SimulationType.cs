/*
 * What a fight simulation is run for: a plain win chance, item checks (against the current or the
 * last changed equipment) and the two arena opponent pickers.
 */
namespace TorleLix.Common;

public enum SimulationType
{
    WinChance,
    Normal,
    AfterLastChange,
    SmartAi,
    OldWhileAi
}
