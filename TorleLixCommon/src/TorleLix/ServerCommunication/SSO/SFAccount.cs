/*
 * The single-sign-on account as the sign-in service describes it.
 */
using System.Text.Json.Serialization;

namespace TorleLix.ServerCommunication.SSO;

/// <summary>
/// Holds the fields of the sign-in service's account JSON, each mapped from a snake_case name; text
/// fields the JSON leaves out stay empty strings.
/// </summary>
public class SFAccount
{
    [JsonPropertyName("uuid")]
    public string Uuid { get; set; } = "";

    [JsonPropertyName("username")]
    public string Username { get; set; } = "";

    [JsonPropertyName("email")]
    public string Email { get; set; } = "";

    [JsonPropertyName("confirmed")]
    public bool Confirmed { get; set; }

    [JsonPropertyName("credential_login")]
    public bool CredentialLogin { get; set; }
}
