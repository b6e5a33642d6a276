/*
 * The exchange with the single-sign-on service at https://<address>/ (address: host[:port]):
 *   POST login (form fields username, password)          -> SFAccountLoginResponse
 *   GET  characters (Authorization: <token type> <token>) -> SFAccountClientCharactersResponse
 *   POST characters/<character id>/session (same header) -> SFAccountSessionToken of the character,
 *        whose access token the character's game server takes in place of the password hash.
 * A refused login comes back as an SFAccountLoginResponse without success; any other failure throws.
 */
using System.Net.Http.Headers;
using System.Text.Json.Serialization.Metadata;

namespace TorleLix.ServerCommunication.SSO;

public static class SFAccountClient
{
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(60) };

    public static SFAccountLoginResponse Login(string address, string user, string password)
    {
        using var request = new HttpRequestMessage(HttpMethod.Post, Url(address, "login"))
        {
            Content = new FormUrlEncodedContent([new("username", user), new("password", password)]),
        };
        // The answer to a refused login carries the error, so it is read whatever the status.
        using var answer = Http.Send(request);
        return JsonSerializer.Deserialize(answer.Content.ReadAsStream(), SFSerializerContext.Default.SFAccountLoginResponse)
               ?? throw new JsonException("empty login answer");
    }

    public static SFAccountClientCharactersResponse Characters(string address, SFAccountSessionToken token) =>
        Read(address, HttpMethod.Get, "characters", token, SFSerializerContext.Default.SFAccountClientCharactersResponse);

    public static SFAccountSessionToken CharacterSession(string address, SFAccountSessionToken token, SFAccountLinkedCharacter character) =>
        Read(address, HttpMethod.Post, $"characters/{Uri.EscapeDataString(character.Id)}/session", token, SFSerializerContext.Default.SFAccountSessionToken);

    private static T Read<T>(string address, HttpMethod method, string path, SFAccountSessionToken token, JsonTypeInfo<T> type)
    {
        using var request = new HttpRequestMessage(method, Url(address, path));
        request.Headers.Authorization = new AuthenticationHeaderValue(token.TokenType, token.AccessToken);
        using var answer = Http.Send(request);
        answer.EnsureSuccessStatusCode();
        return JsonSerializer.Deserialize(answer.Content.ReadAsStream(), type) ?? throw new JsonException("empty answer to " + path);
    }

    private static string Url(string address, string path) => $"https://{address.Trim().TrimEnd('/')}/{path}";
}
