/*
 * What a successful sign-in returns: the session token, the account and the linked
 * single-sign-on providers.
 */
using System.Text.Json.Serialization;

namespace TorleLix.ServerCommunication.SSO;

public class SFAccountInformation
{
    [JsonPropertyName("token")]
    public SFAccountSessionToken Token { get; set; } = new();

    [JsonPropertyName("account")]
    public SFAccount Account { get; set; } = new();

    [JsonPropertyName("sso")]
    public List<object> Sso { get; set; } = [];
}
