using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using TorleLix.Common;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TorleLix.Tests;

/// <summary>
/// Starts the bot or a stand-in of stubs/ as its own process and reads what it prints.
/// </summary>
public sealed class Processes : IDisposable
{
    private readonly List<Process> started = [];
    private readonly Dictionary<Process, StringBuilder> output = [];

    /// <summary>
    /// All that the process printed so far, standard output and error.
    /// </summary>
    public string Output(Process process)
    {
        lock (output)
            return output[process].ToString();
    }

    public static string RepositoryRoot { get; } = FindRoot();

    /// <summary>
    /// The processes that live as long as the test run; TestRun ends them.
    /// </summary>
    internal static Processes Host { get; } = new();

    /// <summary>
    /// For tests that drive the program's classes in this process: the program's host, with the
    /// maker's API pointed at a stand-in on a copy of its sample data, as the program's start would
    /// have it. Both live as long as the test run; the first test to call it makes them.
    /// </summary>
    public static void InProcessHost()
    {
        if (BaseProgram.Instance != null)
            return;
        var port = FreePort();
        Host.StandIn("MakerApi", port, CopyOf(Path.Combine(RepositoryRoot, "stubs", "MakerApi", "data")));
        GlobalSettings.Settings.ApiAddress = $"http://127.0.0.1:{port}/";
        _ = new ConsoleProgram();
    }

    /// <summary>
    /// A copy of a folder of sample data in a new temporary folder.
    /// </summary>
    public static string CopyOf(string sample)
    {
        var data = NewFolder();
        foreach (var file in Directory.GetFiles(sample, "*", SearchOption.AllDirectories))
        {
            var target = Path.Combine(data, Path.GetRelativePath(sample, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            File.Copy(file, target);
        }
        return data;
    }

    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public static string NewFolder()
    {
        return Directory.CreateTempSubdirectory("torlelix-test").FullName;
    }

    /// <summary>
    /// Starts stubs/name with the arguments and waits until it accepts connections on port.
    /// </summary>
    public Process StandIn(string name, int port, params string[] arguments)
    {
        var configuration = Path.GetFileName(Path.GetDirectoryName(AppContext.BaseDirectory.TrimEnd('/'))!);
        var dll = Path.Combine(RepositoryRoot, "stubs", name, "bin", configuration, "net10.0", name + ".dll");
        var process = Run("dotnet", [dll, port.ToString(), .. arguments], RepositoryRoot);
        for (var tries = 0; ; tries++)
        {
            try
            {
                using var client = new TcpClient("127.0.0.1", port);
                return process;
            }
            catch (SocketException) when (tries < 100)
            {
                Thread.Sleep(100);
            }
        }
    }

    /// <summary>
    /// Copies the bot into folder (its application folder, where Acc.ini lies) and starts it there.
    /// Its standard input stays open until the test closes it. A second start uses the same copy.
    /// environment adds variables to its environment (e.g. SSL_CERT_FILE).
    /// </summary>
    public Process Bot(string folder, IDictionary<string, string>? environment = null)
    {
        var copied = File.Exists(Path.Combine(folder, "TorleLix.dll"));
        foreach (var file in copied ? [] : Directory.GetFiles(AppContext.BaseDirectory, "*", SearchOption.AllDirectories))
        {
            var target = Path.Combine(folder, Path.GetRelativePath(AppContext.BaseDirectory, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            // What the test put there (Acc.ini) wins over what other tests left in the test folder.
            if (!File.Exists(target))
                File.Copy(file, target);
        }
        return Run("dotnet", [Path.Combine(folder, "TorleLix.dll")], folder, environment);
    }

    public static void WaitFor(Func<bool> condition, int seconds = 30)
    {
        var end = DateTime.Now.AddSeconds(seconds);
        while (!condition())
        {
            if (DateTime.Now > end)
                throw new TimeoutException("condition not met in time");
            Thread.Sleep(100);
        }
    }

    private Process Run(string file, string[] arguments, string folder, IDictionary<string, string>? environment = null)
    {
        var info = new ProcessStartInfo(file, arguments)
        {
            WorkingDirectory = folder,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        foreach (var (name, value) in environment ?? new Dictionary<string, string>())
            info.Environment[name] = value;
        var process = Process.Start(info)!;
        var text = new StringBuilder();
        lock (output)
            output[process] = text;
        DataReceivedEventHandler keep = (_, e) =>
        {
            lock (output)
                text.AppendLine(e.Data);
        };
        process.OutputDataReceived += keep;
        process.ErrorDataReceived += keep;
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        started.Add(process);
        return process;
    }

    public void Dispose()
    {
        foreach (var process in started.Where(p => !p.HasExited))
        {
            process.Kill(true);
            process.WaitForExit();
        }
    }

    private static string FindRoot()
    {
        var folder = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(folder, "TorleLix.slnx")))
            folder = Path.GetDirectoryName(folder.TrimEnd('/'))!;
        return folder;
    }
}
