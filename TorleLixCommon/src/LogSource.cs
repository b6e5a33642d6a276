/*
 * The part of the program a log entry comes from. Member names double as resource keys for the
 * localized source text.
 */
namespace TorleLix.Common;

public enum LogSource
{
    Core,
    Account,
    Arena,
    CityGuard,
    DiceGame,
    Dungeon,
    Equipment,
    Fortress,
    Guild,
    Mailbox,
    Mushrooms,
    Pet,
    RequestResponse,
    Shop,
    Tavern
}
