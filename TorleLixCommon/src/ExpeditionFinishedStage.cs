/*
 * The last step of an expedition: the run is over and only needs closing (choice 1).
 */
namespace TorleLix.Common;

public class ExpeditionFinishedStage : ExpeditionStage
{
}
