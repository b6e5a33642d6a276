/*
 * When the idle game is sacrificed for runes.
 */
namespace TorleLix.Common;

public enum IdleGameSacrificeStrategy
{
    SimpleIncreasing
}
