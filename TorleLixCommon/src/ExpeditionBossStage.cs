/*
 * An expedition step with the boss to fight (choice 1 fights it).
 */
namespace TorleLix.Common;

public class ExpeditionBossStage : ExpeditionStage
{
}
