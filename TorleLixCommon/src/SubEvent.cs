/*
 * Sub-events that run besides the main events, one bit each because several run at once.
 */
namespace TorleLix.Common;

[Flags]
public enum SubEvent
{
    LuckyDay = 1 << 0,
    PetDay = 1 << 1,
    SkipAdventure = 1 << 2
}
