/*
 * Request for scrapbook advice: the game server, the character's raw scrapbook and the highest
 * attribute total of players worth suggesting.
 */
using System.Text.Json.Serialization;

namespace TorleLix.Updater;

public struct ScrapBookAdviceArgs
{
    [JsonPropertyName("server")]
    public string Server { get; set; }

    [JsonPropertyName("raw_scrapbook")]
    public string Scrapbook { get; set; }

    [JsonPropertyName("max_attrs")]
    public long MaxAttrs { get; set; }
}
