/*
 * Builds the server command that finishes the running expansion of a building, paying the given
 * mushrooms to skip the rest of the time (0 when it is already done).
 */
namespace TorleLix.Common;

public sealed record FortressBuildFinishCommand(FortressBuildingType Building, int Mushrooms)
    : Command("FortressBuildFinished", $"{(int)Building}/{Mushrooms}");
