/*
 * Minion a necromancer summons in Battle.
 */
namespace TorleLix.Common;

public enum Minion
{
    Skeleton,
    Hound,
    Golem
}
