/*
 * Builds the server command that upgrades an idle-game building by Amount levels (-1: as many as
 * the money allows).
 */
namespace TorleLix.Common;

public sealed record IdleIncreaseCommand(IdleGameBuildingType Building, int Amount)
    : Command("IdleIncrease", $"{(int)Building}/{Amount}");
