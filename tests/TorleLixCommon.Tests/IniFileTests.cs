using TorleLix.Common;
using Xunit;

namespace TorleLix.Tests;

/// <summary>
/// The ini store on its own, on files in a temporary folder.
/// </summary>
public class IniFileTests
{
    private static IniFile Loaded(string text)
    {
        var file = Path.Combine(Processes.NewFolder(), "Acc.ini");
        File.WriteAllText(file, "[COMMON]\nBACKUP_INI=0\n" + text);
        var ini = new IniFile(false);
        ini.Load(file);
        return ini;
    }

    [Fact]
    public void SaveWhileSectionsAreAddedAndRemovedDoesNotThrow()
    {
        var ini = Loaded("");
        var saves = 0;
        Exception? failed = null;
        var saver = new Thread(() =>
        {
            try
            {
                for (; saves < 200; saves++)
                    ini.Save(ini.FileName);
            }
            catch (Exception e)
            {
                failed = e;
            }
        });
        saver.Start();
        for (var i = 0; saver.IsAlive; i++)
        {
            ini.SetKeyValue("S" + i % 1000, "KEY", "1");
            ini.RemoveSection("S" + (i + 500) % 1000);
        }
        ini.Close();

        Assert.Null(failed);
    }
}
