/*
 * How an account chooses its arena opponents. Off does no arena fights; Suggestions and Search
 * attack from the arena's offered opponents, Favorized and FavorizedRows the favourite characters,
 * Scrapbook the best one for the scrapbook. Stored by name; migrated settings store Suggestions as
 * the number 1.
 */
namespace TorleLix.Common;

public enum ArenaMode
{
    Off,
    /// <summary>
    /// The name older settings use for Off; the settings default and the conversion of the old
    /// arena flags give it.
    /// </summary>
    None = Off,
    Suggestions = 1,
    Search,
    Favorized,
    FavorizedRows,
    Scrapbook
}
