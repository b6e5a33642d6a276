/*
 * Stand-in for the bot maker's web API, which can't be had here. It answers from the files of its
 * data folder and keeps what it is sent there:
 *   GET  /status                           status.json
 *   GET  /resources/<name>                 resources/<name> (the server list SFConfig, the dungeon data Dungeons)
 *   POST /error                            stores the error report as errors/<time>_<n>.json
 *   POST /scrapbook                        the players of scrapbook.txt ("<server> <name> <attributes> <new items>"
 *                                          a line) on the request's server at or under its attribute limit,
 *                                          most new items first
 *   POST /botinterface/getMailformation.php  mail.json, the mail server's credentials
 * Usage: dotnet run --project stubs/MakerApi -- <port> <data folder>; the bot's API.ADDRESS setting
 * points at http://127.0.0.1:<port>/.
 */
using System.Text.Json.Nodes;

var port = int.Parse(args[0]);
var data = Path.GetFullPath(args[1]);
var count = 0;

var builder = WebApplication.CreateSlimBuilder();
builder.Logging.ClearProviders();
builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
var app = builder.Build();

app.MapGet("/status", () => FileAnswer("status.json", "application/json"));
app.MapGet("/resources/{name}", (string name) => FileAnswer(Path.Combine("resources", Path.GetFileName(name)), "text/plain"));
app.MapPost("/botinterface/getMailformation.php", () => FileAnswer("mail.json", "application/json"));

app.MapPost("/error", async (HttpRequest request) =>
{
    var report = await new StreamReader(request.Body).ReadToEndAsync();
    JsonNode.Parse(report);
    var folder = Directory.CreateDirectory(Path.Combine(data, "errors")).FullName;
    await File.WriteAllTextAsync(Path.Combine(folder, $"{DateTime.Now:yyyyMMdd_HHmmss}_{Interlocked.Increment(ref count)}.json"), report);
    return Results.Ok();
});

app.MapPost("/scrapbook", async (HttpRequest request) =>
{
    var query = (await JsonNode.ParseAsync(request.Body))!;
    var server = (string)query["server"]!;
    var maxAttributes = (long)query["max_attrs"]!;
    var file = Path.Combine(data, "scrapbook.txt");
    var advice = (File.Exists(file) ? File.ReadAllLines(file) : [])
        .Select(line => line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        .Where(f => f.Length == 4 && f[0] == server && long.Parse(f[2]) <= maxAttributes)
        .OrderByDescending(f => long.Parse(f[3]))
        .Select(f => new JsonObject { ["player_name"] = f[1], ["new_count"] = long.Parse(f[3]) });
    return Results.Text(new JsonArray(advice.ToArray<JsonNode?>()).ToJsonString(), "application/json");
});

app.Run();

IResult FileAnswer(string name, string contentType)
{
    var file = Path.Combine(data, name);
    return File.Exists(file) ? Results.Text(File.ReadAllText(file), contentType) : Results.NotFound();
}
