/*
 * Starts the bot in a new folder whose Acc.ini enables remote control on a free loopback port,
 * with a given user and the password s3cret, plus one HERO account aimed at port 1. API.ADDRESS
 * points at another free port on which the test starts nothing. Once the bot prints "account(s)
 * loaded", requests go out with Basic authentication. The tests cover three things: refused logins
 * and how they are logged, listed and cleared; settings posted up to a refused value, followed by
 * shutdown; and refusal of every request when no remote user is set.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using Xunit;

namespace TorleLix.Tests;

/// <summary>
/// The remote-control service of the running bot, reached over HTTP on a free loopback port.
/// </summary>
public class RemoteTests
{
    /// <summary>
    /// One client is shared by all tests in this class.
    /// </summary>
    private static readonly HttpClient client = new();

    private static (Process Bot, string Folder, string Address) StartBot(Processes processes, string remoteUser)
    {
        var port = Processes.FreePort();
        var folder = Processes.NewFolder();
        File.WriteAllText(Path.Combine(folder, "Acc.ini"),
            $"[COMMON]\nAPI.ADDRESS=http://127.0.0.1:{Processes.FreePort()}/\nREMOTE.ADDRESS=127.0.0.1\nREMOTE.PORT={port}\nREMOTE.USER={remoteUser}\nREMOTE.PASSWORD=s3cret\n" +
            "[HERO]\nUSER=hero\nPASSWORD=secret\nURL=127.0.0.1:1\n");
        var bot = processes.Bot(folder);
        // If the line doesn't appear within WaitFor's default 30 seconds, a TimeoutException ends
        // the test.
        Processes.WaitFor(() => processes.Output(bot).Contains("account(s) loaded"));
        return (bot, folder, $"http://127.0.0.1:{port}");
    }

    /// <summary>
    /// The default login matches the user "admin" and the password in the written Acc.ini. login is
    /// "user:password", which is Base64-encoded into the Basic header.
    /// </summary>
    private static (HttpStatusCode Status, string Body) Send(HttpMethod method, string url, string login = "admin:s3cret", string? json = null)
    {
        using var request = new HttpRequestMessage(method, url);
        request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(login)));
        if (json != null)
            request.Content = new StringContent(json, Encoding.UTF8, "application/json");
        using var response = client.Send(request);
        // HttpClient.Send returns error statuses rather than throwing, so callers can assert 401,
        // 400 or 405. Reading the body blocks through Result.
        return (response.StatusCode, response.Content.ReadAsStringAsync().Result);
    }

    [Fact]
    public void WrongLoginsAreRefusedLoggedAndListedUntilDeleted()
    {
        using var processes = new Processes();
        var (bot, _, address) = StartBot(processes, "admin");

        for (var i = 0; i < 6; i++)
            Assert.Equal(HttpStatusCode.Unauthorized, Send(HttpMethod.Get, address + "/", "intruder:guess").Status);

        // The correct login still works after six refused ones.
        var (status, body) = Send(HttpMethod.Get, address + "/");
        Assert.Equal(HttpStatusCode.OK, status);
        Assert.True(JsonDocument.Parse(body).RootElement.TryGetProperty("UpTime", out _));

        var logs = JsonDocument.Parse(Send(HttpMethod.Get, address + "/Logs?count=5").Body).RootElement;
        var entries = logs.EnumerateArray().Select(e => e.GetProperty("Entry").GetString()).ToList();
        Assert.Equal(5, entries.Count);
        // Newest first: the sixth failed try comes before the fifth.
        var sixth = entries.IndexOf("remote login failed for intruder@127.0.0.1 (try 6)");
        // The sixth try's index must lie between 0 and one less than the fifth's. If the fifth is
        // missing, IndexOf gives -1, the upper bound becomes -2, and the check fails.
        Assert.InRange(sixth, 0, entries.IndexOf("remote login failed for intruder@127.0.0.1 (try 5)") - 1);

        var errors = JsonDocument.Parse(Send(HttpMethod.Get, address + "/LoginErrors").Body).RootElement;
        // Failures are keyed by user@address and counted per key.
        Assert.Equal(6, errors.GetProperty("intruder@127.0.0.1").GetProperty("TryCount").GetInt32());
        Assert.Equal(HttpStatusCode.OK, Send(HttpMethod.Delete, address + "/LoginErrors/intruder@127.0.0.1").Status);
        // After the delete, the list is an empty JSON object.
        Assert.Equal("{}", Send(HttpMethod.Get, address + "/LoginErrors").Body);

        // Logs accepts reads only; a POST gets 405.
        Assert.Equal(HttpStatusCode.MethodNotAllowed, Send(HttpMethod.Post, address + "/Logs", json: "{}").Status);

        // Closing standard input ends the bot; it must exit within 60 seconds.
        bot.StandardInput.Close();
        Assert.True(bot.WaitForExit(60000));
    }

    [Fact]
    public void PostedSettingsReachAcciniUpToARefusedValueAndShutdownEndsTheBot()
    {
        using var processes = new Processes();
        var (bot, folder, address) = StartBot(processes, "admin");
        Assert.Contains("\"WAITTIME.MIN\"", Send(HttpMethod.Get, address + "/Settings").Body);

        var (status, body) = Send(HttpMethod.Post, address + "/Settings", json: """{"Settings":[{"Key":"WAITTIME.MIN","Value":"1500"}]}""");
        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Contains("\"1500\"", body);

        (status, body) = Send(HttpMethod.Post, address + "/Settings",
            json: """{"Settings":[{"Key":"WAITTIME.MIN","Value":"soon"},{"Key":"WAITTIME.MAX","Value":"4000"}]}""");
        // The non-numeric WAITTIME.MIN rejects the whole request and names the exception type in
        // Error.
        Assert.Equal(HttpStatusCode.BadRequest, status);
        Assert.Equal("ArgumentException", JsonDocument.Parse(body).RootElement.GetProperty("Error").GetString());

        // A GET on Shutdown ends the bot with exit code 0, and Acc.ini is read afterwards.
        Send(HttpMethod.Get, address + "/Shutdown");
        Assert.True(bot.WaitForExit(60000));
        Assert.Equal(0, bot.ExitCode);
        var ini = File.ReadAllText(Path.Combine(folder, "Acc.ini"));
        Assert.Contains("WAITTIME.MIN=1500", ini);
        // WAITTIME.MAX came after the refused value and was not written, while 1500 from the
        // earlier post was.
        Assert.DoesNotContain("WAITTIME.MAX", ini);
    }

    [Fact]
    public void WithoutARemoteUserEveryRequestIsRefused()
    {
        using var processes = new Processes();
        var (bot, _, address) = StartBot(processes, "");

        // With an empty REMOTE.USER, even the right password with an empty user name is refused.
        Assert.Equal(HttpStatusCode.Unauthorized, Send(HttpMethod.Get, address + "/", ":s3cret").Status);

        bot.StandardInput.Close();
        Assert.True(bot.WaitForExit(60000));
    }
}
