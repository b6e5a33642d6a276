using TorleLix.Common;
using TorleLix.Utilities;
using Xunit;

namespace TorleLix.Tests;

public class GuildTests
{
    [Fact]
    public void ChatLinesAreStoredOnce()
    {
        using var processes = new Processes();
        var port = Processes.FreePort();
        processes.StandIn("GameServer", port, AccountTests.SampleData());
        var acc = AccountTests.NewAccount(port);

        // The login and the update answer with the same two chat lines, each setting the server time anew.
        Assert.True(acc.login().Item1);
        acc.update();
        Guild.save();

        Assert.Equal(2, ISqliteDao.Instance.LoadGuildMessages(acc.Server!.Url, "Iron Wolves").Count);
        acc.logout();
        acc.Settings.delete();
    }
}
