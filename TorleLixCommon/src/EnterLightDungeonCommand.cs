/*
 * Builds the server command that fights the current level of a light-world dungeon (by its game
 * id), paying mushrooms to skip the wait when Mush is set.
 */
namespace TorleLix.Common;

public sealed record EnterLightDungeonCommand(DungeonType Dungeon, bool Mush)
    : EnterBaseDungeonCommand(Dungeon, "PlayerDungeonBattle", $"{DungeonTypeInformationProvider.GetGameIdFromDungeonType(Dungeon)}/{(Mush ? 1 : 0)}");
