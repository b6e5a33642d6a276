using System.Globalization;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using TorleLix.Common;
using TorleLix.Utilities;
using Xunit;

namespace TorleLix.Tests;

/// <summary>
/// Notification and progress mails: the bot asks the maker-API stand-in (a copy of its sample data)
/// for the mail server's credentials and sends to the mail-server stand-in, which writes each mail
/// into its folder. The bot trusts that server's self-signed certificate through SSL_CERT_FILE.
/// </summary>
public class MailTests
{
    /// <summary>
    /// Starts both stand-ins; returns the mail folder, the [COMMON] lines that point the bot at the
    /// API and mail to player@example.com, and the bot's environment.
    /// </summary>
    private static (string Mails, string Common, Dictionary<string, string> Environment) MailStandIns(Processes processes)
    {
        var api = Processes.CopyOf(Path.Combine(Processes.RepositoryRoot, "stubs", "MakerApi", "data"));
        var credentials = JsonNode.Parse(File.ReadAllText(Path.Combine(api, "mail.json")))!;
        var smtpPort = Processes.FreePort();
        credentials["port"] = smtpPort.ToString();
        File.WriteAllText(Path.Combine(api, "mail.json"), credentials.ToJsonString());

        var mails = Processes.NewFolder();
        processes.StandIn("MailServer", smtpPort, mails, (string)credentials["user"]!, (string)credentials["password"]!);
        var apiPort = Processes.FreePort();
        processes.StandIn("MakerApi", apiPort, api);
        return (mails, $"[COMMON]\nAPI.ADDRESS=http://127.0.0.1:{apiPort}/\nNOTIFY.TYPE=Email\nNOTIFY.EMAIL=player@example.com\nNOTIFY.INTERVAL=00:00:01\n",
            new() { ["SSL_CERT_FILE"] = Path.Combine(mails, "cert.pem") });
    }

    /// <summary>
    /// The decoded text of each mail received so far.
    /// </summary>
    private static string[] Mails(string folder)
    {
        return Directory.GetFiles(folder, "*.eml").Order().Select(file =>
        {
            var mail = File.ReadAllText(file).Replace("\r\n", "\n");
            var (head, body) = (mail[..mail.IndexOf("\n\n")], mail[(mail.IndexOf("\n\n") + 2)..]);
            if (head.Contains("Content-Transfer-Encoding: base64"))
                body = Encoding.UTF8.GetString(Convert.FromBase64String(Regex.Replace(body, @"\s", "")));
            else if (head.Contains("Content-Transfer-Encoding: quoted-printable"))
                body = Regex.Replace(body.Replace("=\n", ""), "=([0-9A-F]{2})", m => ((char)Convert.ToByte(m.Groups[1].Value, 16)).ToString());
            return head + "\n\n" + body;
        }).ToArray();
    }

    /// <summary>
    /// Nothing listens on port 1, so HERO's login fails with entries at Error.
    /// </summary>
    private const string FAILING_HERO = "[HERO]\nUSER=hero\nPASSWORD=secret\nURL=127.0.0.1:1\nautologin=1\nNOTIFY=1\n";

    [Fact]
    public void NotificationMailHoldsTheFailedLoginOnce()
    {
        using var processes = new Processes();
        var (mails, common, environment) = MailStandIns(processes);
        var folder = Processes.NewFolder();
        File.WriteAllText(Path.Combine(folder, "Acc.ini"), common + "NOTIFY.LEVEL=Warn\n" + FAILING_HERO);

        processes.Bot(folder, environment);
        Processes.WaitFor(() => Mails(mails).Any(m => m.Contains("Login failed")));
        var mail = Mails(mails).Single(m => m.Contains("Login failed"));
        Assert.Contains("Content-Type: text/html", mail);
        var row = Regex.Match(mail, @"<tr>\s*<td>[0-9. :]+</td>\s*<td>Error</td>\s*<td>Account</td>\s*<td>Login failed: Connection refused \(127.0.0.1:1\)</td>\s*</tr>").Value;
        Assert.NotEqual("", row);

        // Later ticks of the notification timer don't send the entry again.
        Thread.Sleep(3000);
        Assert.Single(Mails(mails), m => m.Contains(row));
    }

    [Fact]
    public void ProgressMailComesOnceADayAlsoAfterARestart()
    {
        using var processes = new Processes();
        var (mails, common, environment) = MailStandIns(processes);
        var folder = Processes.NewFolder();
        File.WriteAllText(Path.Combine(folder, "Acc.ini"), common + "NOTIFY.PROGRESS=1\n" + FAILING_HERO);

        for (var start = 1; start <= 2; start++)
        {
            var bot = processes.Bot(folder, environment);
            // The timer sends the progress before the notifications, so once the start's
            // notification mail is there, that tick's progress mail is too.
            Processes.WaitFor(() => Mails(mails).Count(m => m.Contains("Login failed")) == start);
            bot.StandardInput.Close();
            Assert.True(bot.WaitForExit(60000));
        }

        var progress = Assert.Single(Mails(mails), m => m.Contains("Subject: Progress since"));
        Assert.Contains($"Subject: Progress since {DateTime.Today.AddDays(-1)}", progress);
        Assert.Contains("hero@127.0.0.1:1\n--------------------\nXP: 0\n", progress);
    }

    [Fact]
    public void ProgressIsTheChangeSinceTheSnapshot()
    {
        using var processes = new Processes();
        var data = Processes.NewFolder();
        var character = Path.Combine(data, "hero.txt");
        // The name in the save list differs in case from the stored one, which must not matter.
        File.WriteAllText(character, File.ReadAllText(Path.Combine(Processes.RepositoryRoot, "stubs", "GameServer", "data", "hero.txt"))
            .Replace("ownplayersave:4711/hero/", "ownplayersave:4711/Hero/"));
        var port = Processes.FreePort();
        processes.StandIn("GameServer", port, data);
        Processes.InProcessHost();
        var acc = new Account(new Settings("MAILTESTS" + Guid.NewGuid().ToString("N"))
        {
            User = "hero",
            Password = "secret",
            PasswordEncrypted = false,
            Address = "127.0.0.1:" + port,
        }, false);

        Assert.True(acc.login().Item1);
        acc.SaveProgress();
        acc.logout();
        File.WriteAllText(character, File.ReadAllText(character).Replace("/Hero/Iron Wolves/120/15200000/", "/hero/Iron Wolves/121/15201000/"));
        Assert.True(acc.login().Item1);

        var progress = acc.GetProgress(DateTime.Now.AddMinutes(1));
        Assert.Equal((1000L, 1, 0L), (progress.Xp, progress.AccountLevelGained, progress.HonorGained));
        acc.logout();
        acc.Settings.delete();
    }

    [Fact]
    public void ProgressIsFoundUnderANameThatTheCultureLowercasesDifferently()
    {
        var culture = CultureInfo.CurrentCulture;
        // Turkish lowercases "I" to a dotless "ı".
        CultureInfo.CurrentCulture = new CultureInfo("tr-TR");
        try
        {
            var dao = new CachedSqliteDao();
            var name = "IRIS" + Guid.NewGuid().ToString("N");
            dao.SaveProgress("127.0.0.1:1", null!, name, 1000, 120, null, null, null, null, null);

            Assert.Single(dao.GetProgress("127.0.0.1:1", name));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }
}
