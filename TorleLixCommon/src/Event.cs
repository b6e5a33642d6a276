/*
 * Server bonus events, one bit each because several run at once (EventUtils.fromNr combines
 * them). WeekEnds stands for the weekend in the beer setting, and Invalid marks a setting that
 * holds no event yet.
 */
namespace TorleLix.Common;

[Flags]
public enum Event
{
    None = 0,
    ExperienceEvent = 1 << 0,
    EpicEvent = 1 << 1,
    GoldEvent = 1 << 2,
    MushroomEvent = 1 << 3,
    Beerfest = 1 << 4,
    WeekEnds = 1 << 5,
    Invalid = 1 << 6
}
