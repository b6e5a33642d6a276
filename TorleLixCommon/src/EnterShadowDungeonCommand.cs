/*
 * Builds the server command that fights the current level of a shadow-world dungeon (by its game
 * id), paying mushrooms to skip the wait when Mush is set.
 */
namespace TorleLix.Common;

public sealed record EnterShadowDungeonCommand(DungeonType Dungeon, bool Mush)
    : EnterBaseDungeonCommand(Dungeon, "PlayerShadowBattle", $"{DungeonTypeInformationProvider.GetGameIdFromDungeonType(Dungeon)}/{(Mush ? 1 : 0)}");
