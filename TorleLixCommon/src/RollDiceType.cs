/*
 * How a dice game is paid for: not at all (no game possible), with the free game, or with an
 * hourglass.
 */
namespace TorleLix.Common;

public enum RollDiceType
{
    None,
    Free,
    Hourglass
}
