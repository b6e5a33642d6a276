/*
 * Stand-in for the single-sign-on service, which can't be had here. It works on the data folder of the
 * game-server stand-in:
 *   signin.txt           one sign-in account a line: <user>/<sha1 of the password>/<character>/<character>...
 *                        (# starts a comment); a character is the user of a "<user>.txt" of the game server
 *   signin-sessions.txt  every character session handed out, a line "<session> <character>"; the
 *                        game-server stand-in takes such a session in place of the password hash
 * It answers over HTTPS with a self-signed certificate for 127.0.0.1, made on the first start as cert.pem
 * and key.pem in the cert folder; a client trusts it through SSL_CERT_FILE=<cert folder>/cert.pem.
 *   POST /login (form fields username, password) -> {success, data:{token, account, sso}} or {success:false, error}
 *   GET  /characters (Authorization: Bearer <access token>) -> {success, status, user_id, data:{characters}}
 *   POST /characters/<id>/session (same header) -> {token_type, expires_in, access_token, refresh_token}
 * Access tokens are kept in memory for an hour; a missing or unknown one answers 401. Each request is
 * printed as a line.
 * Usage: dotnet run --project stubs/SignIn -- <port> <data folder> <cert folder>
 */
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Text;

var port = int.Parse(args[0]);
var data = Path.GetFullPath(args[1]);
var certificate = SelfSignedCertificate.Load(Directory.CreateDirectory(args[2]).FullName);
var tokens = new ConcurrentDictionary<string, (string User, DateTime Until)>();
var sessionLock = new object();
const int TokenSeconds = 3600;

var builder = WebApplication.CreateSlimBuilder();
builder.Logging.ClearProviders();
builder.WebHost.ConfigureKestrel(o => o.Listen(IPAddress.Loopback, port, l => l.UseHttps(certificate)));
var app = builder.Build();

app.MapPost("/login", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    var user = form["username"].ToString();
    var account = Accounts().FirstOrDefault(a => a.Fields[0] == user);
    if (account == null || account.Fields.Length < 2 || account.Fields[1] != Sha1(form["password"].ToString()))
    {
        Console.WriteLine($"Login of {user} refused");
        return Results.Json(new { success = false, error = new { status = 401, message = "wrong user name or password" } }, statusCode: 401);
    }

    Console.WriteLine($"Login of {user}");
    var token = Guid.NewGuid().ToString("N");
    tokens[token] = (user, DateTime.Now.AddSeconds(TokenSeconds));
    return Results.Json(new
    {
        success = true,
        data = new
        {
            token = new { token_type = "Bearer", expires_in = TokenSeconds, access_token = token, refresh_token = Guid.NewGuid().ToString("N") },
            account = new { uuid = new Guid(MD5.HashData(Encoding.UTF8.GetBytes(user))).ToString(), username = user, email = user + "@signin.example", confirmed = true, credential_login = true },
            sso = Array.Empty<object>(),
        },
    });
});

app.MapGet("/characters", (HttpRequest request) =>
{
    if (SignedIn(request) is not { } account)
    {
        return Results.Json(new { success = false, status = 401 }, statusCode: 401);
    }

    Console.WriteLine($"Characters of {account.Fields[0]}");
    return Results.Json(new
    {
        success = true,
        status = 200,
        user_id = account.Line,
        data = new { characters = Characters(account) },
    });
});

app.MapPost("/characters/{id}/session", (string id, HttpRequest request) =>
{
    if (SignedIn(request) is not { } account)
    {
        return Results.Json(new { success = false, status = 401 }, statusCode: 401);
    }

    if (Characters(account).FirstOrDefault(c => c.id == id) is not { } character)
    {
        return Results.NotFound();
    }

    var session = Guid.NewGuid().ToString("N");
    lock (sessionLock)
    {
        File.AppendAllText(Path.Combine(data, "signin-sessions.txt"), $"{session} {character.name}{Environment.NewLine}");
    }
    Console.WriteLine($"Session for {character.name}");
    return Results.Json(new { token_type = "Session", expires_in = TokenSeconds, access_token = session, refresh_token = "" });
});

Console.WriteLine($"Sign-in stand-in on https://127.0.0.1:{port}, data in {data}");
app.Run();

// The accounts of signin.txt with their line numbers, which serve as user ids.
IEnumerable<SignInAccount> Accounts()
{
    var file = Path.Combine(data, "signin.txt");
    return (File.Exists(file) ? File.ReadAllLines(file) : [])
        .Select((line, index) => new SignInAccount(index + 1, line.Split('/')))
        .Where(a => a.Fields[0].Length > 0 && a.Fields[0][0] != '#');
}

SignInAccount? SignedIn(HttpRequest request)
{
    var header = request.Headers.Authorization.ToString();
    var token = header.StartsWith("Bearer ") ? header["Bearer ".Length..] : "";
    if (!tokens.TryGetValue(token, out var signedIn) || signedIn.Until < DateTime.Now)
    {
        return null;
    }

    return Accounts().FirstOrDefault(a => a.Fields[0] == signedIn.User);
}

// The characters of an account; the id is "<user id>-<order>", all on the one game server (id 1).
static IEnumerable<Character> Characters(SignInAccount account) =>
    account.Fields.Skip(2).Select((name, index) => new Character($"{account.Line}-{index + 1}", name, 1, index + 1, 0));

static string Sha1(string text) => Convert.ToHexStringLower(SHA1.HashData(Encoding.UTF8.GetBytes(text)));

record SignInAccount(int Line, string[] Fields);

// Named as the sign-in service's JSON names them.
record Character(string id, string name, int server_id, int order, int connected_since);
