/*
 * Builds the server command that switches the tavern between quests and expeditions.
 */
namespace TorleLix.Common;

public sealed record UserSettingsUpdateCommand(AdventureSetting Setting) : Command("UserSettingsUpdate", ((int)Setting).ToString());
