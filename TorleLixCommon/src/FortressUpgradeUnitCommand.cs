/*
 * Builds the server command that upgrades a fortress unit type by one level.
 */
namespace TorleLix.Common;

public sealed record FortressUpgradeUnitCommand(FortressUnitType Unit) : Command("FortressUpgrade", ((int)Unit).ToString());
