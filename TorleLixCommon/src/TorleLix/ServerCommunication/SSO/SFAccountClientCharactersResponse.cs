/*
 * Answer of the sign-in service when asked for the characters of a single-sign-on account.
 */
using System.Text.Json.Serialization;

namespace TorleLix.ServerCommunication.SSO;

public class SFAccountClientCharactersResponse
{
    [JsonPropertyName("success")]
    public bool Success { get; set; }

    [JsonPropertyName("status")]
    public int Status { get; set; }

    [JsonPropertyName("user_id")]
    public int UserId { get; set; }

    [JsonPropertyName("data")]
    public SFAccountLinkedCharacterData Data { get; set; } = new();
}
