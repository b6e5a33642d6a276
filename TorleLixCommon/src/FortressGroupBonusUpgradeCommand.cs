/*
 * Builds the server command that upgrades the fortress group bonus.
 */
namespace TorleLix.Common;

public sealed record FortressGroupBonusUpgradeCommand() : Command("FortressGroupBonusUpgrade");
