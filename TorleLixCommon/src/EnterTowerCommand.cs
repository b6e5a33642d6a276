/*
 * Builds the server command that fights the tower level Progress, paying mushrooms to skip the
 * wait when Mush is set.
 */
namespace TorleLix.Common;

public sealed record EnterTowerCommand(int Progress, bool Mush)
    : EnterBaseDungeonCommand(DungeonType.Tower, "PlayerTowerBattle", $"{Progress}/{(Mush ? 1 : 0)}");
