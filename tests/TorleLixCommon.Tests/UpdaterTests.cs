using System.Text.Json;
using TorleLix.Common;
using TorleLix.Updater;
using Xunit;

namespace TorleLix.Tests;

/// <summary>
/// The updater against the stand-in of the bot maker's web API (stubs/MakerApi) with a copy of its sample data.
/// </summary>
public class UpdaterTests
{
    private static string CopyOfSampleData() => Processes.CopyOf(Path.Combine(Processes.RepositoryRoot, "stubs", "MakerApi", "data"));

    private static string Read(string file)
    {
        if (!File.Exists(file))
            return "";
        using var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
        return reader.ReadToEnd();
    }

    [Fact]
    public void StartLogsTheStatusAndAnErrorArrivesAsReport()
    {
        using var processes = new Processes();
        var data = CopyOfSampleData();
        var port = Processes.FreePort();
        processes.StandIn("MakerApi", port, data);
        var folder = Processes.NewFolder();
        File.WriteAllText(Path.Combine(folder, "Acc.ini"),
            $"[COMMON]\nAPI.ADDRESS=http://127.0.0.1:{port}/\n[HERO]\nUSER=hero\nPASSWORD=secret\nURL=127.0.0.1:1\nautologin=1\n");

        var bot = processes.Bot(folder);
        var log = Path.Combine(folder, "logs", "General.log");
        Processes.WaitFor(() => Read(log).Contains("Update v6.13 is available"));
        Assert.Contains("Notice: Maintenance of the bot service", Read(log));

        // The failed login of HERO is logged as an error and reported.
        var errors = Path.Combine(data, "errors");
        Processes.WaitFor(() => Directory.Exists(errors) && Directory.GetFiles(errors).Any(f => Read(f).Contains("Login failed")));
        var report = JsonDocument.Parse(Read(Directory.GetFiles(errors).First(f => Read(f).Contains("Login failed")))).RootElement;
        Assert.Equal(BaseProgram.PatchVersion, report.GetProperty("version").GetInt32());

        bot.StandardInput.Close();
        Assert.True(bot.WaitForExit(60000));
        Assert.Equal(0, bot.ExitCode);
    }

    [Fact]
    public void ResourcesComeFromTheApiAndFromTheCacheWhileItIsDown()
    {
        // The dungeons and the portal monsters load once a process, from the host's stand-in.
        Processes.InProcessHost();
        using var processes = new Processes();
        var port = Processes.FreePort();
        var api = processes.StandIn("MakerApi", port, CopyOfSampleData());
        var address = GlobalSettings.Settings.ApiAddress;
        GlobalSettings.Settings.ApiAddress = $"http://127.0.0.1:{port}/";
        // The test folder is the application folder; its cache of an earlier run goes first.
        var cache = Path.Combine(AppContext.BaseDirectory, "resources");
        if (Directory.Exists(cache))
            Directory.Delete(cache, true);
        try
        {
            GameServerInformationProvider.ResetServers();
            Assert.Equal("127.0.0.1:5810", GameServerInformationProvider.ServerInformation!.IdToUrl[1]);
            // An account without a server address gets its dungeons but no taskers.
            var dungeons = new Account(new Settings("UPDATERTEST"), true).DungeonCollection;
            Assert.Equal(["Mummy Guard", "Sand Witch", "Pharaoh"], dungeons[DungeonType.Pyramids_of_Madness].Monsters.Select(m => m.Name));
            Assert.IsType<MirrorMonster>(dungeons[DungeonType.Tavern_of_the_Dark_Doppelgangers].Monsters[1]);
            Assert.Equal("Portal Demon", GuildPortal.Monster[0].Name);

            api.Kill(true);
            api.WaitForExit();
            GameServerInformationProvider.ResetServers();
            Assert.Equal("127.0.0.1:5810", GameServerInformationProvider.ServerInformation!.IdToUrl[1]);
            Assert.False(TorleLixUpdater.Instance.getAPIServerConnected);
        }
        finally
        {
            GlobalSettings.Settings.ApiAddress = address;
        }
    }
}
