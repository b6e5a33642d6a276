/*
 * The two sides of a Battle.
 */
namespace TorleLix.Common;

public enum BattleSide
{
    Left,
    Right
}
