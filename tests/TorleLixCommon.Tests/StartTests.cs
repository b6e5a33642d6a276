using TorleLix.Common;
using Xunit;

namespace TorleLix.Tests;

public class StartTests
{
    [Fact]
    public void StartMigratesAndLoadsAccountsRefusesASecondStartAndSavesWhenInputEnds()
    {
        using var processes = new Processes();
        var folder = Processes.NewFolder();
        // Written by an older version: the old hourglass minutes are migrated as they are, 30 although
        // the new key's validator allows 1-20.
        File.WriteAllText(Path.Combine(folder, "Acc.ini"), "[COMMON]\nVERSION=5.0.0.0\nAPI.ADDRESS=http://127.0.0.1:1/\n" +
            "[HERO]\nUSER=hero\nPASSWORD=secret\nURL=127.0.0.1:1\nTAVERN.USE_HOURGLASS=1\nTAVERN.HOURGLASS.MINUTES=30\n");

        var bot = processes.Bot(folder);
        Processes.WaitFor(() => processes.Output(bot).Contains("1 account(s) loaded"));
        Assert.True(File.Exists(Path.Combine(folder, ".bot.lock")));

        var second = processes.Bot(folder);
        Assert.True(second.WaitForExit(30000));
        // Also waits for the output it printed.
        second.WaitForExit();
        Assert.Equal(1, second.ExitCode);
        Assert.Contains("already running", processes.Output(second));

        bot.StandardInput.Close();
        Assert.True(bot.WaitForExit(60000));
        Assert.Equal(0, bot.ExitCode);
        Assert.False(File.Exists(Path.Combine(folder, ".bot.lock")));
        // The refused start wrote nothing into the running one's log.
        Assert.Contains("Closed", File.ReadLines(Path.Combine(folder, "logs", "General.log")).Last());
        Assert.True(File.Exists(Path.Combine(folder, "TorleLix.db")));
        var saved = File.ReadAllText(Path.Combine(folder, "Acc.ini"));
        Assert.Contains("VERSION=6.0.0.0", saved);
        Assert.Contains("TAVERN.SKIP_QUEST.GLASS=1", saved);
        Assert.Contains("TAVERN.SKIP_QUEST.GLASS.MINUTES=30", saved);
    }

    [Fact]
    public void StartEndsWhenTheDatabaseCannotBeOpened()
    {
        using var processes = new Processes();
        var folder = Processes.NewFolder();
        File.WriteAllText(Path.Combine(folder, "Acc.ini"), "[COMMON]\nAPI.ADDRESS=http://127.0.0.1:1/\n");
        File.WriteAllText(Path.Combine(folder, "TorleLix.db"), string.Concat(Enumerable.Repeat("This is no SQLite database. ", 100)));
        // Empty journal files keep those of the in-process tests' store from being copied along.
        File.WriteAllText(Path.Combine(folder, "TorleLix.db-wal"), "");
        File.WriteAllText(Path.Combine(folder, "TorleLix.db-shm"), "");

        var bot = processes.Bot(folder);
        // The open fails on every try, so the start gives up after the allowed restarts.
        Assert.True(bot.WaitForExit(60000));
        Assert.NotEqual(0, bot.ExitCode);
    }

    [Fact]
    public void ALogWrittenToDiskWhoseFileCannotBeOpenedKeepsItsEntries()
    {
        Processes.InProcessHost();
        var name = "STARTTESTS" + Guid.NewGuid().ToString("N");
        // A folder in the place of the log file.
        Directory.CreateDirectory(Path.Combine("logs", name + ".log"));

        var log = new Log(name, false, true);

        Assert.NotNull(log.writeLog("an entry", LogWeight.Error, LogSource.Core, null, false));
        Assert.Contains(log.Entries, e => e.Entry.StartsWith("Could not write the log file"));
    }

    [Fact]
    public void ALogWrittenToDiskHoldsEachEntryOnceAfterItCloses()
    {
        Processes.InProcessHost();
        var name = "STARTTESTS" + Guid.NewGuid().ToString("N");
        var log = new Log(name, false, true);

        log.writeLog("an entry", LogWeight.Info, LogSource.Core, null, false);
        log.CloseLog();

        Assert.Single(File.ReadLines(Path.Combine("logs", name + ".log")), l => l.Contains("an entry"));
    }
}
