/*
 * Builds the server command that starts training Count units of a type.
 */
namespace TorleLix.Common;

public sealed record FortressBuildUnitStartCommand(FortressUnitType Unit, int Count)
    : Command("FortressBuildUnitStart", $"{(int)Unit}/{Count}");
