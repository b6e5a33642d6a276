/*
 * Builds the server command that fights the demon portal.
 */
namespace TorleLix.Common;

public sealed record PlayerPortalBattleCommand() : EnterBaseDungeonCommand(DungeonType.Portal, "PlayerPortalBattle");
