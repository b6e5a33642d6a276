/*
 * Each test starts from Loaded, which writes an ini file into a new folder, with a [COMMON]
 * section that switches off BACKUP_INI placed ahead of the test's own text, and loads it. The
 * tests cover saving from one thread while another adds and removes sections, and a fallback file
 * when the given path can't be written. They also cover the thread count after repeated block
 * imports and how copied sections and keys behave when renamed or copied over. Every test closes
 * the ini it opened.
 */
using System.Diagnostics;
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
        // A new folder for each call, so two ini files loaded in one test never share a file.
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
        Exception? failed = null;
        // An exception on this thread would not fail the test by itself, so it is kept in failed
        // and asserted once the saver has ended.
        var saver = new Thread(() =>
        {
            try
            {
                for (var saves = 0; saves < 200; saves++)
                    ini.Save(ini.FileName);
            }
            catch (Exception e)
            {
                failed = e;
            }
        });
        saver.Start();
        // The section removed is always the one added 500 steps earlier: at i=600, S600 is added
        // and S100 is removed. So once the loop is past 500 steps, about 500 sections exist while
        // saves run.
        for (var i = 0; saver.IsAlive; i++)
        {
            ini.SetKeyValue("S" + i % 1000, "KEY", "1");
            ini.RemoveSection("S" + (i + 500) % 1000);
        }
        ini.Close();

        Assert.Null(failed);
    }

    [Fact]
    public void FallbackFileInTheApplicationDataFolderKeepsItsSettingsOverStarts()
    {
        // A folder in the place of the file can't be created as a file, as in a read-only base
        // directory.
        var blocked = Processes.NewFolder();
        var config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        // On Unix, .NET's application-data folder follows XDG_CONFIG_HOME, so the fallback file
        // lands in a new empty folder. The finally block restores the earlier value.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Processes.NewFolder());
        try
        {
            var ini = new IniFile(false);
            ini.Load(blocked);
            ini.SetKeyValue("COMMON", "BACKUP_INI", "0");
            ini.Save(ini.FileName);
            ini.Close();

            var again = new IniFile(false);
            // A second instance on the same blocked path can only read "0" if it finds the
            // fallback file written by the first.
            again.Load(blocked);
            again.Close();
            // The value is read after Close, so loaded values remain readable after closing.
            Assert.Equal("0", again.GetKeyValue("COMMON", "BACKUP_INI"));
        }
        finally
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
        }
    }

    [Fact]
    public void ImportingABlockLeavesNoThreadRunning()
    {
        var ini = Loaded("");
        var other = Loaded("[HERO]\nUSER=hero\n");
        other.Close();
        var threads = Process.GetCurrentProcess().Threads.Count;

        for (var i = 0; i < 20; i++)
            ini.ImportBlockFromFile(other.FileName, "hero");

        // Up to nine extra threads are tolerated; if the count stays higher for 10 seconds,
        // WaitFor throws.
        Processes.WaitFor(() => Process.GetCurrentProcess().Threads.Count < threads + 10, 10);
        Assert.Equal("hero", ini.GetKeyValue("HERO", "USER"));
        ini.Close();
    }

    [Fact]
    public void RenamedCopyOfASectionIsFoundByItsNewName()
    {
        var ini = Loaded("[HERO]\nUSER=hero\n");
        ini.CopySection("HERO", "COPY");

        Assert.True(ini.RenameSection("COPY", "RENAMED"));
        Assert.Equal("hero", ini.GetKeyValue("RENAMED", "USER"));
        // After the rename, the old name no longer finds a section.
        Assert.Null(ini.GetSection("COPY"));
        ini.Close();
    }

    [Fact]
    public void RenamingAKeyOfACopyLeavesTheSourceAlone()
    {
        var ini = Loaded("[HERO]\nUSER=hero\n");
        ini.CopySection("HERO", "COPY");

        Assert.True(ini.RenameKey("COPY", "USER", "LOGIN"));
        // A missing key reads as "". So HERO keeps USER and gains no LOGIN, while only COPY has
        // LOGIN.
        Assert.Equal(("hero", "", "hero"), (ini.GetKeyValue("HERO", "USER"), ini.GetKeyValue("HERO", "LOGIN"), ini.GetKeyValue("COPY", "LOGIN")));
        ini.Close();
    }

    [Fact]
    public void CopyOntoASectionWithoutTavernValuesKeepsItsLogin()
    {
        var ini = Loaded("[HERO]\nUSER=hero\nTAVERN=1\n[COPY]\nUSER=other\n");

        ini.CopySection("HERO", "COPY");
        // COPY keeps its own USER but takes TAVERN from HERO.
        Assert.Equal(("other", "1"), (ini.GetKeyValue("COPY", "USER"), ini.GetKeyValue("COPY", "TAVERN")));
        ini.Close();
    }
}
