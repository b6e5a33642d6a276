/*
 * The console front end and start of the program. Main prints the startup status, builds the host
 * and runs the main body inside BaseProgram.Start: the body loads the accounts (Bot.CurrentBot,
 * which starts the accounts set to log in by themselves) and waits until the user presses Ctrl+C,
 * standard input ends, SIGTERM arrives or the process is asked to end (the remote Shutdown's
 * ForceClose).
 * Then it stops and logs out the accounts and returns, so that Start saves and closes everything.
 * A second start in the same folder is refused with exit code 1.
 */
using System.Runtime.InteropServices;

namespace TorleLix.Common;

public class ConsoleProgram : BaseProgram
{
    /// <summary>
    /// How long a process exit waits for the accounts to stop and the files to be saved.
    /// </summary>
    private static readonly TimeSpan ExitWaitTime = TimeSpan.FromSeconds(60);

    private static readonly ManualResetEventSlim _quit = new(false);
    private static readonly ManualResetEventSlim _finished = new(false);
    private static volatile bool _running;
    private static volatile bool _exiting;

    /// <summary>
    /// Kept for the life of the process; SIGTERM stops the program like Ctrl+C.
    /// </summary>
    private static PosixSignalRegistration? _termRegistration;

    public ConsoleProgram() : base(AppType.Console)
    {
    }

    public static int Main()
    {
        // A second start is refused before the host is built, so that it touches nothing of the
        // running one (its log, the remote port); Start still refuses one that comes in between.
        try
        {
            new FileStream(Path.Combine(AppContext.BaseDirectory, LOCK_FILE_NAME), FileMode.OpenOrCreate, FileAccess.Write, FileShare.None).Dispose();
        }
        catch (Exception)
        {
            Console.Error.WriteLine("TorleLix is already running in " + AppContext.BaseDirectory);
            return 1;
        }

        OnUpdateStatus += e => Console.WriteLine($"[{e.Progress,3:0}%] {e.Status}: {e.SubStatus}");

        var program = new ConsoleProgram();

        Console.CancelKeyPress += (_, e) =>
        {
            e.Cancel = true;
            _quit.Set();
        };
        _termRegistration = PosixSignalRegistration.Create(PosixSignal.SIGTERM, context =>
        {
            context.Cancel = true;
            _quit.Set();
        });
        // Environment.Exit (ForceClose) ends the process through ProcessExit; the body still gets
        // to stop the accounts and Start to save before the process ends.
        AppDomain.CurrentDomain.ProcessExit += (_, _) =>
        {
            _exiting = true;
            _quit.Set();
            if (_running)
                _finished.Wait(ExitWaitTime);
        };
        new Thread(() =>
        {
            while (Console.In.ReadLine() != null)
            {
            }
            _quit.Set();
        })
        {
            Name = "ConsoleInput",
            IsBackground = true
        }.Start();

        try
        {
            program.Start(program.run);
        }
        catch (AlreadyRunningException)
        {
            Console.Error.WriteLine("TorleLix is already running in " + AppRoot);
            // Exit rather than return: the ini file's saver thread would keep the process alive.
            Environment.Exit(1);
        }
        finally
        {
            _finished.Set();
        }

        // An exit in progress ends the process with its own code.
        if (_exiting)
            Thread.Sleep(Timeout.Infinite);
        return 0;
    }

    private void run()
    {
        _running = true;
        var bot = Bot.CurrentBot;
        Console.WriteLine($"{VersionIdentifier}: {bot.ThreadSafeAccounts.Length} account(s) loaded. Ctrl+C or end of input stops.");

        _quit.Wait();

        var progress = new Progress<ProgressEventArgs>(e => Console.WriteLine($"{e.Status}: {e.SubStatus}"));
        bot.stopAllAccounts(progress);
        bot.logoutAllAccounts(progress);
    }
}
