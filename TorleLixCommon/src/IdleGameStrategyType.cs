/*
 * The strategy that picks the next idle game building to upgrade.
 */
namespace TorleLix.Common;

public enum IdleGameStrategyType
{
    TimeOptimal
}
