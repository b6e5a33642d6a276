/*
 * How the encounters of an expedition are chosen: by heroism alone (BestGold), or with extra weight
 * for keys and suitcases (Gold).
 */
namespace TorleLix.Common;

public enum ExpeditionStrategy
{
    BestGold,
    Gold
}
