/*
 * The step a running expedition waits at. Each kind of step is a class of its own (encounter,
 * reward, boss, waiting, finished), so callers tell them apart by type.
 */
namespace TorleLix.Common;

public abstract class ExpeditionStage
{
}
