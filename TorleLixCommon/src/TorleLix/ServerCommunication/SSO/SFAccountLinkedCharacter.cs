/*
 * One game character linked to a single-sign-on account, with the id of its game server.
 */
using System.Text.Json.Serialization;

namespace TorleLix.ServerCommunication.SSO;

public class SFAccountLinkedCharacter
{
    [JsonPropertyName("id")]
    public string Id { get; set; } = "";

    [JsonPropertyName("name")]
    public string Name { get; set; } = "";

    [JsonPropertyName("server_id")]
    public int ServerId { get; set; }

    [JsonPropertyName("order")]
    public int Order { get; set; }

    [JsonPropertyName("connected_since")]
    public int ConnectedSince { get; set; }
}
