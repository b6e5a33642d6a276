/*
 * The tavern's expeditions: the one running (null when none) and the ones on offer, in the
 * server's order (start index 1 is the first). Available is null until the offer has been read.
 */
namespace TorleLix.Common;

public class ExpeditionCollection
{
    public Expedition? Active { get; internal set; }

    public List<AvailableExpedition>? Available { get; internal set; }
}
