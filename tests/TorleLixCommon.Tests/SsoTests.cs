using TorleLix.Common;
using Xunit;

namespace TorleLix.Tests;

public class SsoTests
{
    [Fact]
    public void SsoCharactersLogInThroughTheSignInAndRefusalsAreLogged()
    {
        using var processes = new Processes();
        var data = Processes.NewFolder();
        var certificates = Processes.NewFolder();
        var folder = Processes.NewFolder();
        var signIn = Processes.FreePort();
        var game = Processes.FreePort();
        File.WriteAllText(Path.Combine(data, "signin.txt"), $"sso/{SFTools.GetSHA1("secret")}/hero\n");
        File.WriteAllText(Path.Combine(data, "hero.txt"), "servertime:1700000000\n");
        var service = processes.StandIn("SignIn", signIn, data, certificates);
        processes.StandIn("GameServer", game, data, certificates);
        // VILLAIN uses the WRONG entry, whose password does not match. ROGUE uses the right
        // password for a character the sign-in does not link.
        File.WriteAllText(Path.Combine(folder, "Acc.ini"), $"""
            [COMMON]
            API.ADDRESS=http://127.0.0.1:1/
            [SSO:MAIN]
            USER=sso
            PASSWORD=secret
            URL=127.0.0.1:{signIn}
            [SSO:WRONG]
            USER=sso
            PASSWORD=guessed
            URL=127.0.0.1:{signIn}
            [HERO]
            USER=hero
            URL=127.0.0.1:{game}
            LOGIN.SSO.ENABLED=1
            LOGIN.SSO.ACCOUNTID=main
            autologin=1
            [VILLAIN]
            USER=villain
            URL=127.0.0.1:{game}
            LOGIN.SSO.ENABLED=1
            LOGIN.SSO.ACCOUNTID=wrong
            autologin=1
            [ROGUE]
            USER=rogue
            URL=127.0.0.1:{game}
            LOGIN.SSO.ENABLED=1
            LOGIN.SSO.ACCOUNTID=main
            autologin=1
            """);

        var bot = processes.Bot(folder, new Dictionary<string, string> { ["SSL_CERT_FILE"] = Path.Combine(certificates, "cert.pem") });

        // hero and rogue each ask for the characters; the account logs are written when the bot ends.
        var commands = Path.Combine(data, "commands.log");
        // Splitting on "Characters of sso" gives 3 parts once that text appears twice, once for
        // hero and once for rogue.
        Processes.WaitFor(() => File.Exists(commands) && File.ReadAllText(commands).Contains("hero Poll:")
                                && processes.Output(service).Contains("Login of sso refused")
                                && processes.Output(service).Split("Characters of sso").Length == 3, 60);
        // Closing standard input ends the bot, which then writes the account logs that are checked
        // below.
        bot.StandardInput.Close();
        Assert.True(bot.WaitForExit(60000));
        // The session the sign-in issued is the first space-separated field, and hero's login
        // command must carry it.
        var session = File.ReadAllText(Path.Combine(data, "signin-sessions.txt")).Split(' ')[0];
        Assert.Contains($"hero AccountLogin:hero/{session}/", File.ReadAllText(commands));
        Assert.Contains("Logged in as hero", File.ReadAllText(Path.Combine(folder, "logs", "HERO.log")));
        Assert.Contains("Single sign-on of sso refused", File.ReadAllText(Path.Combine(folder, "logs", "VILLAIN.log")));
        Assert.Contains("does not link the character rogue", File.ReadAllText(Path.Combine(folder, "logs", "ROGUE.log")));
    }
}
