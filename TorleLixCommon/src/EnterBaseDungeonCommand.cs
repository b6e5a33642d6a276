/*
 * Base of the commands that fight a dungeon; Name tells which dungeon, so that the fight result can
 * be matched with the account's dungeon data.
 */
namespace TorleLix.Common;

public abstract record EnterBaseDungeonCommand : Command
{
    private readonly DungeonType _dungeon;

    protected EnterBaseDungeonCommand(DungeonType dungeon, string name, string args = "") : base(name, args)
    {
        _dungeon = dungeon;
    }

    public DungeonType Name() => _dungeon;
}
