/*
 * How quests are chosen in the tavern: by gold, experience or duration, or Smart, which takes the
 * first mode of the smart priority while its ratio beats the stored average and falls back to the
 * second. Stored by name, in the smart priority by number. Member names are resource keys.
 */
namespace TorleLix.Common;

public enum TavernMode
{
    None,
    Smart,
    Gold,
    XP,
    Time
}
