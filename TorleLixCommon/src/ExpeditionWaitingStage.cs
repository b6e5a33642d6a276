/*
 * An expedition step that waits until BusyUntil (local time) before the run goes on.
 */
namespace TorleLix.Common;

public class ExpeditionWaitingStage(DateTime busyUntil) : ExpeditionStage
{
    public DateTime BusyUntil { get; } = busyUntil;
}
