/*
 * One player the API suggests to fight for the scrapbook, with the number of new scrapbook entries
 * a fight against that player brings.
 */
using System.Text.Json.Serialization;

namespace TorleLix.Updater;

public struct ScrapBookAdvice
{
    [JsonPropertyName("player_name")]
    public string PlayerName { get; set; }

    [JsonPropertyName("new_count")]
    public long NewCount { get; set; }
}
