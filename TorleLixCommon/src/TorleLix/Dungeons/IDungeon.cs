/*
 * A dungeon as the dungeon tasker sees it, for the account's dungeons and the pet habitats alike:
 * which dungeon it is, how far the account got and whom it fights next (null when there is nobody
 * left or the opponent is unknown).
 */
using TorleLix.Common;

namespace TorleLix.Dungeons;

public interface IDungeon
{
    DungeonType Type { get; }

    int Progress { get; }

    IFighter CurrentMonster { get; }
}
