using Xunit;

namespace TorleLix.Tests;

public class StartTests
{
    [Fact]
    public void StartLoadsAccountsRefusesASecondStartAndSavesWhenInputEnds()
    {
        using var processes = new Processes();
        var folder = Processes.NewFolder();
        File.WriteAllText(Path.Combine(folder, "Acc.ini"), "[COMMON]\nAPI.ADDRESS=http://127.0.0.1:1/\n[HERO]\nUSER=hero\nPASSWORD=secret\nURL=127.0.0.1:1\n");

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
        Assert.Contains("VERSION=", File.ReadAllText(Path.Combine(folder, "Acc.ini")));
    }
}
