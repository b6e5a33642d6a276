/*
 * Answer of the sign-in service to a login: on success the account information, otherwise the
 * error.
 */
using System.Text.Json.Serialization;

namespace TorleLix.ServerCommunication.SSO;

public class SFAccountLoginResponse
{
    [JsonPropertyName("success")]
    public bool Success { get; set; }

    [JsonPropertyName("data")]
    public SFAccountInformation? Data { get; set; }

    [JsonPropertyName("error")]
    public SFAccountLoginError? Error { get; set; }
}
