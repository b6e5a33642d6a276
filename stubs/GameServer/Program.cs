/*
 * Stand-in for the game server, which can't be had here. It holds no game rules: each character is a
 * text file "<user>.txt" in the data folder, and every answer is made of the parts that file lists.
 *   !password:<sha1 of the password>   the login check
 *   key:value                          a part of every answer
 *   CommandName>key:value              a part only of the answers to that command
 *   CommandName:argument>key:value     a part only of the answers to that command with that argument
 *                                      (the whole argument, as commands.log shows it); it comes after
 *                                      the command's own parts, so it takes the place of one with the
 *                                      same key (the bot keeps the later of two)
 *   # ...                              a comment
 * A request is GET /cmd.php?sid=<session id>&req=<percent-escaped "Name:args">. The login command
 * "AccountLogin:<user>/<sha1>/<login count>" answers "sessionid:<new id>" and the parts; any other command
 * needs a live session id. Errors answer "Error:<text>". Every command is appended to commands.log.
 * A single-sign-on character logs in with a session that the sign-in stand-in (stubs/SignIn, on the same
 * data folder) handed out, listed as "<session> <user>" in signin-sessions.txt, in place of the sha1.
 * With a cert folder it answers over HTTPS (as single-sign-on characters need) with the self-signed
 * certificate cert.pem/key.pem that the sign-in stand-in made in that folder (start that one first).
 * Usage: dotnet run --project stubs/GameServer -- <port> <data folder> [<cert folder>]
 */
using System.Collections.Concurrent;
using System.Net;

var port = int.Parse(args[0]);
var data = Path.GetFullPath(args[1]);
var sessions = new ConcurrentDictionary<string, string>();
var logLock = new object();

var builder = WebApplication.CreateSlimBuilder();
builder.Logging.ClearProviders();
if (args.Length > 2)
    builder.WebHost.ConfigureKestrel(o => o.Listen(IPAddress.Loopback, port, l => l.UseHttps(SelfSignedCertificate.Load(args[2]))));
else
    builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
var app = builder.Build();

app.MapGet("/cmd.php", (string? sid, string? req) =>
{
    var command = req ?? "";
    var name = command.Split(':')[0];
    var arguments = command.Length > name.Length ? command[(name.Length + 1)..] : "";
    string? user = null;
    string answer;
    if (name == "AccountLogin")
    {
        var login = arguments.Split('/');
        user = login[0];
        var lines = ReadCharacter(user);
        if (lines == null || login.Length < 2 || !(lines.Contains("!password:" + login[1]) || SignedIn(user, login[1])))
        {
            answer = "Error:LOGIN_FAILED";
        }
        else
        {
            var id = Guid.NewGuid().ToString("N");
            sessions[id] = user;
            answer = string.Join("&", new[] { "sessionid:" + id }.Concat(Parts(lines, command)));
        }
    }
    else if (sid != null && sessions.TryGetValue(sid, out user))
    {
        answer = string.Join("&", Parts(ReadCharacter(user) ?? [], command));
    }
    else
    {
        answer = "Error:SESSION_EXPIRED";
    }

    lock (logLock)
    {
        File.AppendAllText(Path.Combine(data, "commands.log"), $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {user ?? "-"} {command}{Environment.NewLine}");
    }
    return Results.Text(answer);
});

app.Run();

string[]? ReadCharacter(string user)
{
    var file = Path.Combine(data, Path.GetFileName(user) + ".txt");
    return File.Exists(file) ? File.ReadAllLines(file) : null;
}

// Keys of parts start with a lower-case letter, command names with an upper-case one.
static IEnumerable<string> Parts(IEnumerable<string> lines, string command)
{
    var withArgument = new List<string>();
    foreach (var line in lines.Where(l => l.Length > 0 && l[0] != '#' && l[0] != '!'))
    {
        var marker = line.IndexOf('>');
        var colon = line.IndexOf(':');
        if (marker < 0 || (colon >= 0 && colon < marker && !char.IsUpper(line[0])))
        {
            yield return line;
        }
        else if (line[..marker] == command.Split(':')[0])
        {
            yield return line[(marker + 1)..];
        }
        else if (line[..marker] == command)
        {
            withArgument.Add(line[(marker + 1)..]);
        }
    }
    foreach (var part in withArgument)
    {
        yield return part;
    }
}

bool SignedIn(string user, string session)
{
    var file = Path.Combine(data, "signin-sessions.txt");
    return File.Exists(file) && File.ReadLines(file).Contains(session + " " + user);
}
