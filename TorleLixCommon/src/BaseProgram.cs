/*
 * Startup, crash-restart and shutdown host for the application, shared by every front end. The
 * constructor handles pending updates and points the working directory at the application folder.
 * It then makes sure a HWID is stored, starts an hourly update check and starts the remote
 * service, logging any error rather than throwing. Start takes a lock file to refuse a second
 * instance, opens the database and runs the supplied main method, rerunning it after crashes or
 * when RestartAfterClose is set. PrepareClose always releases the lock and stops the service, and
 * ForceClose and ShutdownPC reuse it before ending the process. The static InvokeEvent helpers
 * route event calls to the thread their target needs.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Runtime.InteropServices;
using System.Text.Json;
using TorleLix.Common;
using TorleLix.Dungeons;
using TorleLix.Remote;
using TorleLix.Updater;
using TorleLix.Utilities;

namespace TorleLix.Common;

public abstract class BaseProgram
{
    /// <summary>
    /// The path is relative, so it resolves against the current directory that the constructor sets
    /// to AppRoot. The file is opened with FileShare.None (a lock on Linux too), so a second open
    /// fails while the first instance holds it. A file left behind after a hard exit does not block
    /// startup, because nobody holds it open.
    /// </summary>
    protected const string LOCK_FILE_NAME = ".bot.lock";

    private StreamWriter? _lock;

    public static DateTime StartTime { get; private set; }
    public static AppType Type { get; private set; }

    public static BaseProgram Instance { get; private set; } = null!;

    public static string AppRoot { get; set; } = null!;

    public static event StatusUpdateHandler? OnUpdateStatus;
    public delegate void StatusUpdateHandler(ProgressEventArgs e);

    public static bool IsMainThread => MainThreadId == Environment.CurrentManagedThreadId;

    /// <summary>
    /// Captured during the static initialization of BaseProgram, which is not necessarily the
    /// thread that constructs the instance.
    /// </summary>
    private static readonly int MainThreadId = Environment.CurrentManagedThreadId;

    public static string VersionIdentifier
        => $"TorleLix (Zalvavan v6.{PatchVersion})";

    public static int PatchVersion => 12;

    public static void InvokeEvent(PropertyChangedEventHandler? handler, object sender, PropertyChangedEventArgs value)
    {
        if (handler != null)
            InvokeEventInternal(handler.Invoke, sender, value);
    }

    public static void InvokeEvent(EventHandler? handler, object sender, EventArgs value)
    {
        if (handler != null)
            InvokeEventInternal(handler.Invoke, sender, value);
    }

    public static void InvokeEvent<T>(EventHandler<T>? handler, object sender, T value)
    {
        if (handler != null)
            InvokeEventInternal(handler.Invoke, sender, value);
    }

    /// <summary>
    /// Each delegate in the invocation list is routed by its target. A target implementing
    /// ISynchronizeInvoke that needs marshalling is invoked synchronously on its own thread. Any
    /// other target goes through Instance.Invoker, and a null Invoker means a direct call.
    /// </summary>
    private static void InvokeEventInternal<T>(Action<object, T>? handler, object sender, T value)
    {
        if (handler == null)
            return;

        foreach (var h in handler.GetInvocationList().Cast<Action<object, T>>())
        {
            var s = h.Target as ISynchronizeInvoke;
            if (s != null && s.InvokeRequired)
            {
                try
                {
                    // ISynchronizeInvoke.Invoke blocks until the call finishes on the owning
                    // thread, and any exception is dropped here.
                    s.Invoke(h, [sender, value]);
                }
                catch
                {
                }
            }
            else if (s == null && Instance.Invoker != null)
            {
                // Instance must already be set by the constructor, or this line fails. This branch
                // has no catch, so an exception from the handler reaches the code that raised the
                // event.
                Instance.Invoker!.Invoke(() => h.Invoke(sender, value));
            }
            else
            {
                try
                {
                    h.Invoke(sender, value);
                }
                catch
                {
                }
            }
        }
    }

    public virtual void ShowMessage(string message, string title, bool error)
    {
        Console.WriteLine(message);
    }

    /// <summary>
    /// The default runs the action inline on the calling thread; because the setter is public, a
    /// front end can replace it with its own dispatcher.
    /// </summary>
    public Action<Action> Invoker { get; set; } = (a) => a.Invoke();

    public BaseProgram(AppType type)
    {
        try
        {
            // Update handling runs before anything else, and any failure is only logged so startup
            // continues.
            TorleLixUpdater.HandleUpdateOnStart();
        }
        catch (Exception exception)
        {
            Log.GeneralLog.writeLog("Update Error: " + exception, LogWeight.UnderTrace);
        }

        UpdateStatus(
            Properties.Resources.StartupBase,
            Properties.Resources.StartupBaseStart,
            5
        );

        // Both the lock file and the "resources" folder are relative paths, so AppRoot and the
        // current directory must be set before they are used.
        AppRoot = AppContext.BaseDirectory;

        ServicePointManager.DefaultConnectionLimit = int.MaxValue;

        Instance = this;
        StartTime = DateTime.Now;
        Type = type;
        Directory.SetCurrentDirectory(AppRoot);
        try
        {
            UpdateStatus(Properties.Resources.StartupBase, Properties.Resources.StartupExtract, 10);
            Log.GeneralLog.writeLog("Extract important files/directorys..", LogWeight.UnderTrace);

            if (!Directory.Exists("resources"))
                Directory.CreateDirectory("resources");

            string settingsHWID = GlobalSettings.Settings.HWID;
            // A HWID that is missing or longer than 37 characters is replaced with a freshly
            // computed one.
            if (string.IsNullOrEmpty(settingsHWID) || settingsHWID.Length >37)
            {
                GlobalSettings.Settings.HWID = HWID.getHWID();
            }

            UpdateStatus(Properties.Resources.StartupBase, Properties.Resources.StartupLog, 13, true);
            Log.GeneralLog.writeLog("Startup BaseProgram.. ", LogWeight.UnderTrace);

            void startHourlyUpdateCheck()
            {
                async Task doCheck()
                {
                    await TorleLixUpdater.Instance.UpdateStatus(type == AppType.WinForm);
                }
                // The first check runs at once. The setting is read again after each hourly wait,
                // so switching it off ends the loop after the next delay. The task is never
                // awaited, so an exception ends the loop silently without reaching the catch
                // below.
                Task.Run(async () =>
                {
                    await doCheck();

                    // also start the updater in the background!
                    while (GlobalSettings.Settings.CheckHourlyUpdates)
                    {
                        await Task.Delay(TimeSpan.FromHours(1));
                        await doCheck();
                    }
                });
            }

            startHourlyUpdateCheck();

            // The results are discarded; these fire-and-forget reads only make the first
            // evaluation of these shared values happen on thread-pool threads.
            Task.Run(() => _ = GameServerInformationProvider.ServerInformation);
            Task.Run(() => _ = PetDungeon._monsterList.Value);
            Task.Run(() => _ = DungeonCollection._dungeonGlobalInfos.Value);
            Task.Run(() => _ = GuildPortal.Monster);

            UpdateStatus(Properties.Resources.StartupBase, Properties.Resources.StartupRemote, 30);
            Log.GeneralLog.writeLog("Start ServiceImplementation..", LogWeight.UnderTrace);
            TorleLix.Remote.ServiceImplementation.Start();
        }
        catch (Exception e) {
            // Startup errors are reported rather than thrown, so the constructor still completes
            // and sets the final status even when a step failed.
            var lEntry = new LogEntry(LogSource.Core, LogWeight.Error, "startup error", "startup error", e, suppressReport: false);
            lEntry.send("BaseProgram", true);
        }

        UpdateStatus(Properties.Resources.StartupBase, Properties.Resources.StartupDone, 40);
        Log.GeneralLog.writeLog("Startup BaseProgram Done. ", LogWeight.UnderTrace);
    }

    public static bool RestartAfterClose { get; set; } = false;

    public void Start(Action methodToRun)
    {
        UpdateStatus(Properties.Resources.StartupBase, Properties.Resources.StartupApplication, 42);
        try
        {
            // Any failure to open the file is reported as AlreadyRunningException, not only a lock
            // held by another instance.
            _lock = new StreamWriter(new FileStream(LOCK_FILE_NAME, FileMode.Create, FileAccess.Write, FileShare.None));
        }
        catch (Exception)
        {
            throw new AlreadyRunningException();
        }
        try
        {
            var restartTimes = new List<DateTime>();
            UpdateStatus(Properties.Resources.StartupBase, Properties.Resources.StartupDatabase, 43);
            do
            {
                // Cleared on every pass, so a normal return ends the loop unless something sets it
                // to true again during the run.
                RestartAfterClose = false;
                try
                {
                    restartTimes.Add(DateTime.Now);
                    ISqliteDao.Instance.Open();
                    methodToRun();
                } catch (Exception e)
                {
                    Log.GeneralLog.writeLog(e.Message, LogWeight.Warn, LogSource.Core, e);

                    // if we crashed more than three times within the last 10 min... just exit and show error.
                    if (restartTimes.Count(t => DateTime.Now.Subtract(t).TotalMinutes < 10)  <= 3)
                    {
                        RestartAfterClose = true;
                        // In a do-while loop, continue jumps to the condition, which is true here.
                        continue;
                    }
                    Log.Close();
                    // The finally block still runs PrepareClose, but the saves after it are
                    // skipped on this path.
                    throw;
                }
            } while (RestartAfterClose);
        }
        finally
        {
            PrepareClose();
        }

        // These saves run only after a normal exit from the loop.
        Guild.save();
        IniFile.Instance.Close();
        Log.Close();
    }

    /// <summary>
    /// Taken just before Environment.Exit and never released, so a second concurrent ForceClose or
    /// ShutdownPC blocks there while the process ends.
    /// </summary>
    private static Lock ShutdownLock { get; set; } = new();

    public static string GetFileVersion()
    {
        return "6.0.0.0";
    }

    public virtual void ProcessMessageLoop()
    {
    }

    /// <summary>
    /// Raised synchronously on the caller's thread; it does not go through InvokeEvent.
    /// </summary>
    public static void UpdateStatus(string status, string substatus, double progress, bool couldTakeAWhile = false)
    {
        if (OnUpdateStatus != null)
        {
            var args = new ProgressEventArgs(status, substatus, progress, couldTakeAWhile);
            OnUpdateStatus(args);
        }
    }

    /// <summary>
    /// This can run twice, from the finally in Start and from ForceClose. Closing the writer again
    /// and deleting a missing file are both harmless with these .NET calls.
    /// </summary>
    private void PrepareClose()
    {
        if (_lock != null)
        {
            _lock.Close();
            File.Delete(LOCK_FILE_NAME);
        }

        IniFile.Instance.RequestSave();
        ServiceImplementation.Stop();
    }

    public void ForceClose(int code)
    {
        PrepareClose();
        using var scope = ShutdownLock.EnterScope();
        // PrepareClose already ran before the lock was taken, so two racing callers may both run
        // it.
        Environment.Exit(code);
    }

    public void ShutdownPC() {
        ProcessStartInfo psi;
        // Windows gets an immediate shutdown; other systems run shutdown through sudo.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            psi = new ProcessStartInfo("shutdown", "/s /t 0");
        else
            psi = new ProcessStartInfo("sudo", "shutdown now");
        psi.CreateNoWindow = true;
        psi.UseShellExecute = false;
        Log.GeneralLog.writeLog($"{psi.FileName} {psi.Arguments}", LogWeight.Debug);
        PrepareClose();
        using var scope = ShutdownLock.EnterScope();
        Process.Start(psi);
        Environment.Exit(0);
    }
}
