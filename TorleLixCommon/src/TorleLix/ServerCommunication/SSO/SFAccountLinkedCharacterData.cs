/*
 * The character list inside SFAccountClientCharactersResponse.
 */
using System.Text.Json.Serialization;

namespace TorleLix.ServerCommunication.SSO;

/// <summary>
/// Wraps the characters array; a JSON answer without it leaves an empty list.
/// </summary>
public class SFAccountLinkedCharacterData
{
    [JsonPropertyName("characters")]
    public List<SFAccountLinkedCharacter> Characters { get; set; } = [];
}
