/*
 * The tavern mode the server has stored for a character: quests or expeditions. The name is shown
 * in the log with an "s" appended ("Quests", "Expeditions").
 */
namespace TorleLix.Common;

public enum AdventureSetting
{
    Quest,
    Expedition
}
