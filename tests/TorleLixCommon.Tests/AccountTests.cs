using TorleLix.Common;
using TorleLix.Exceptions;
using Xunit;

namespace TorleLix.Tests;

/// <summary>
/// Accounts against the game-server stand-in, which answers from a copy of its sample character
/// (stubs/GameServer/data/hero.txt, password "secret") and logs every command to commands.log.
/// </summary>
public class AccountTests
{
    internal static string SampleData()
    {
        var folder = Processes.NewFolder();
        File.Copy(Path.Combine(Processes.RepositoryRoot, "stubs", "GameServer", "data", "hero.txt"), Path.Combine(folder, "hero.txt"));
        return folder;
    }

    internal static string Commands(string data)
    {
        var file = Path.Combine(data, "commands.log");
        return File.Exists(file) ? File.ReadAllText(file) : "";
    }

    /// <summary>
    /// An account of a new ini section. Bot needs the program's host, and it is made before the
    /// section so that it does not load the section as an account of its own.
    /// </summary>
    internal static Account NewAccount(int port, string user = "hero", string password = "secret")
    {
        Processes.InProcessHost();
        _ = Bot.CurrentBot;

        var settings = new Settings("ACCOUNTTESTS" + Guid.NewGuid().ToString("N"))
        {
            User = user,
            Password = password,
            PasswordEncrypted = false,
            Address = "127.0.0.1:" + port,
        };
        return new Account(settings, false);
    }

    internal static bool Logged(Account acc, string text) => acc.Log.Entries.ToArray().Any(e => e.Entry.Contains(text));

    [Fact]
    public void LoginLoadsTheCharacter()
    {
        using var processes = new Processes();
        var port = Processes.FreePort();
        processes.StandIn("GameServer", port, SampleData());
        var acc = NewAccount(port);

        Assert.True(acc.login().Item1);

        Assert.True(acc.IsLoaded);
        Assert.Equal(("hero", 120, 485000.0, 320, "6/10"), (acc.Name, acc.Level, acc.Gold, acc.Mushrooms, acc.Bag.ToString()));
        Assert.Equal("Iron Wolves", acc.Guild?.Name);
        Assert.Equal(100, acc.PetCollection?.Pets?.Count);
        Assert.Equal(1500, acc.Fortress.Resources[FortressItemType.Experience].Saved);
        Assert.True(Logged(acc, "Logged in as hero: level 120"));
        acc.logout();
        acc.Settings.delete();
    }

    [Fact]
    public void WrongPasswordFailsTheLoginAndRunsNoPass()
    {
        using var processes = new Processes();
        var port = Processes.FreePort();
        var data = SampleData();
        processes.StandIn("GameServer", port, data);
        var acc = NewAccount(port, password: "wrong");

        var (added, response) = Bot.CurrentBot.addAccount(acc, checkLogin: true);
        Assert.False(added);
        Assert.Equal(ResponseType.ERR_LOGIN_FAILED_OR_PLAYERNOTFOUND, response.ErrorType);
        Assert.DoesNotContain(acc, Bot.CurrentBot.ThreadSafeAccounts);

        acc.start(CancellationToken.None);
        Processes.WaitFor(() => Logged(acc, "Login failed: LOGIN_FAILED") && Commands(data).Split('\n').Count(l => l.Contains("AccountLogin:")) == 2);
        acc.stop();
        Assert.False(acc.IsLoggedIn);
        Assert.DoesNotContain("Poll:", Commands(data));
        acc.Settings.delete();
    }

    [Fact]
    public void StartedAccountRunsItsTaskersUntilTheBotStops()
    {
        using var processes = new Processes();
        var port = Processes.FreePort();
        var data = SampleData();
        processes.StandIn("GameServer", port, data);
        var folder = Processes.NewFolder();
        File.WriteAllText(Path.Combine(folder, "Acc.ini"), "[COMMON]\nAPI.ADDRESS=http://127.0.0.1:1/\n" +
            $"[HERO]\nUSER=hero\nPASSWORD=secret\nPASSWORD.ENCRYPTED=0\nURL=127.0.0.1:{port}\nautologin=1\nTAVERN=1\nARENA.ATTACK_MODE=2\n");

        var bot = processes.Bot(folder);
        Processes.WaitFor(() => Commands(data).Contains("ExpeditionProceed:") && Commands(data).Contains("PlayerArenaFight:"), 60);
        bot.StandardInput.Close();
        Assert.True(bot.WaitForExit(60000));

        var log = File.ReadAllText(Path.Combine(folder, "logs", "HERO.log"));
        Assert.Contains("Logged in as hero: level 120", log);
        Assert.Contains("Arena fight against lancelot: won", log);
        Assert.Contains("Stopped", log);
        Assert.EndsWith("AccountLogout:", Commands(data).TrimEnd());
    }

    [Fact]
    public void BotActsOnAllItsAccounts()
    {
        using var processes = new Processes();
        var port = Processes.FreePort();
        var data = SampleData();
        processes.StandIn("GameServer", port, data);
        var acc = NewAccount(port);
        var bot = Bot.CurrentBot;

        Assert.True(bot.addAccount(acc, checkLogin: true).Item1);
        Assert.Contains(acc, bot.ThreadSafeAccounts);
        bot.logoutAllAccounts();
        Assert.False(acc.IsLoggedIn);
        bot.loginAllAccounts();
        Processes.WaitFor(() => acc.IsLoggedIn);
        bot.startAllAccounts();
        Processes.WaitFor(() => acc.IsStarted && Commands(data).Contains("Poll:"));
        bot.Pause(5);
        Assert.False(acc.IsActive);
        bot.CancelAllActions();
        Assert.Contains("ExpeditionCancel:", Commands(data));
        // A minimum wait above the maximum still lets the city guard run through.
        var minWait = GlobalSettings.Settings.MinWaitTime;
        GlobalSettings.Settings.MinWaitTime = GlobalSettings.Settings.MaxWaitTime + 1;
        bot.StartCityGuardNow(2);
        GlobalSettings.Settings.MinWaitTime = minWait;
        Assert.Contains("PlayerWorkStart:2", Commands(data));
        bot.stopAllAccounts();
        Assert.False(acc.IsStarted);
        bot.deleteAccount(acc);
        Assert.DoesNotContain(acc, bot.ThreadSafeAccounts);
        Assert.False(acc.IsLoggedIn);
        Assert.EndsWith("AccountLogout:", Commands(data).TrimEnd());
    }

    [Fact]
    public void BotLoadDropsTheAccountOfARemovedSection()
    {
        var acc = NewAccount(1);
        var bot = Bot.CurrentBot;
        bot.addAccount(acc);
        Account? removed = null;
        EventHandler<GenericEventArgs<Account>> remember = (_, e) => removed = e.Value;
        bot.OnRemoveAccount += remember;

        IniFile.Instance.RemoveSection(acc.Settings.Block);
        bot.load();
        bot.OnRemoveAccount -= remember;

        Assert.DoesNotContain(acc, bot.ThreadSafeAccounts);
        Assert.Same(acc, removed);
        acc.Settings.delete();
    }

    [Fact]
    public void ExpiredSessionLogsTheAccountOut()
    {
        using var processes = new Processes();
        var port = Processes.FreePort();
        var data = SampleData();
        var server = processes.StandIn("GameServer", port, data);
        var acc = NewAccount(port);
        Assert.True(acc.login().Item1);

        server.Kill();
        server.WaitForExit();
        processes.StandIn("GameServer", port, data);

        Assert.Throws<NotLoggedInException>(acc.update);
        Assert.False(acc.IsLoggedIn);
        Assert.True(acc.login().Item1);
        acc.logout();
        acc.Settings.delete();
    }

    [Fact]
    public void RequestCarriesNamesWithUrlCharacters()
    {
        using var processes = new Processes();
        var port = Processes.FreePort();
        var data = SampleData();
        processes.StandIn("GameServer", port, data);
        const string name = "Sir Lance+lot & Co/2";
        File.Copy(Path.Combine(data, "hero.txt"), Path.Combine(data, name.GetSFEncString() + ".txt"));
        var acc = NewAccount(port, name);

        Assert.True(acc.login().Item1);
        Assert.Contains(" AccountLogin:Sir Lance+lot $+ Co$s2/", Commands(data));
        acc.logout();
        acc.Settings.delete();
    }

    [Fact]
    public void ErrorTextNamesTheResponseType()
    {
        ResponseType Type(string raw) => new Response(null!, new PollCommand(), raw).ErrorType;

        Assert.Equal(ResponseType.None, Type("sessionid:1"));
        Assert.Equal(ResponseType.ERR_INVENTORY_FULL, Type("Error:inventory full"));
        Assert.Equal(ResponseType.ERR_SESSION_EXPIRED, Type("Error:SESSION_EXPIRED"));
        Assert.Equal(ResponseType.ERR_LOGIN_FAILED_OR_PLAYERNOTFOUND, Type("Error:LOGIN_FAILED"));
        Assert.Equal(ResponseType.Unknown, Type("Error:Connection refused (127.0.0.1:1)"));
    }
}
