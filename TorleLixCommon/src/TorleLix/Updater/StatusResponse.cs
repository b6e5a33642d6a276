/*
 * Status answer of the bot maker's API: an optional notice, the user agent to send with later API
 * requests, the newest patch number per release channel, the newest program version and news
 * items keyed by an id.
 */
using System.Text.Json.Serialization;

namespace TorleLix.Updater;

public class StatusResponse
{
    [JsonPropertyName("notice")]
    public string? Notice { get; set; }

    [JsonPropertyName("user_agent")]
    public string? UserAgent { get; set; }

    [JsonPropertyName("latest_version_release")]
    public int LatestVersionRelease { get; set; }

    [JsonPropertyName("latest_version_beta")]
    public int LatestVersionBeta { get; set; }

    [JsonPropertyName("latest_version_alpha")]
    public int LatestVersionAlpha { get; set; }

    [JsonPropertyName("latest_version_nightly")]
    public int LatestVersionNightly { get; set; }

    [JsonPropertyName("app_version")]
    public long AppVersion { get; set; }

    [JsonPropertyName("news")]
    public Dictionary<string, string> News { get; set; } = [];
}
