/*
 * Session token handed out by the sign-in service: its type, lifetime in seconds, the access token
 * and the token that renews it.
 */
using System.Text.Json.Serialization;

namespace TorleLix.ServerCommunication.SSO;

public class SFAccountSessionToken
{
    [JsonPropertyName("token_type")]
    public string TokenType { get; set; } = "";

    [JsonPropertyName("expires_in")]
    public long ExpiresIn { get; set; }

    [JsonPropertyName("access_token")]
    public string AccessToken { get; set; } = "";

    [JsonPropertyName("refresh_token")]
    public string RefreshToken { get; set; } = "";
}
