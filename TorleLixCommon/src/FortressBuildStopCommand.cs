/*
 * Builds the server command that aborts the running expansion of a fortress building.
 */
namespace TorleLix.Common;

public sealed record FortressBuildStopCommand(FortressBuildingType Building) : Command("FortressBuildStop", ((int)Building).ToString());
