/*
 * Automatic error report posted to the bot maker's API by TorleLixUpdater.reportError.
 */
using System.Text.Json.Serialization;

namespace TorleLix.Updater;

/// <summary>
/// Serialized through SFSerializerContext into the snake_case JSON body of the error request;
/// reportError fills every field, using empty strings where nothing is known.
/// </summary>
public struct ErrorReport
{
    [JsonPropertyName("stacktrace")]
    public string StackTrace { get; set; }

    /// <summary>
    /// The patch number (BaseProgram.PatchVersion), not the major program version.
    /// </summary>
    [JsonPropertyName("version")]
    public int Version { get; set; }

    [JsonPropertyName("additional_info")]
    public string AdditionalInfo { get; set; }

    [JsonPropertyName("os")]
    public string OperatingSystem { get; set; }

    [JsonPropertyName("arch")]
    public string Arch { get; set; }

    [JsonPropertyName("error_text")]
    public string ErrorText { get; set; }

    [JsonPropertyName("hwid")]
    public string HWID { get; set; }
}
