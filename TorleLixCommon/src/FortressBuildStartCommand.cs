/*
 * Builds the server command that starts expanding a fortress building (by its server id).
 */
namespace TorleLix.Common;

public sealed record FortressBuildStartCommand(FortressBuildingType Building) : Command("FortressBuildStart", ((int)Building).ToString());
