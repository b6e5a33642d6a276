/*
 * Client of the bot maker's web API, reached below GlobalSettings.ApiAddress:
 *   GET  status             update status (StatusResponse)
 *   GET  resources/<name>   a RemoteResource as text, cached under resources/<name>
 *   POST error              an ErrorReport
 *   POST scrapbook          ScrapBookAdviceArgs, answered with a list of ScrapBookAdvice
 * getAPIServerConnected follows the outcome of the last request: any answer sets it, a failed
 * connection or a timeout clears it. Nothing here logs at Warn or above, because such an entry
 * would itself be reported through reportError.
 */
using System.Net;
using System.Net.Http.Json;
using System.Runtime.InteropServices;
using TorleLix.Common;

namespace TorleLix.Updater;

public class TorleLixUpdater
{
    /// <summary>
    /// Folder of the cached resources, below the application folder.
    /// </summary>
    private const string RESOURCE_FOLDER = "resources";

    /// <summary>
    /// Holds the version that filled the resource cache, so that a new version starts afresh.
    /// </summary>
    private const string CACHE_VERSION_FILE = ".version";

    private static readonly Lazy<TorleLixUpdater> _instance = new(() => new TorleLixUpdater());

    public static TorleLixUpdater Instance => _instance.Value;

    private readonly HttpClient _httpClient;

    /// <summary>
    /// Replaced by the user agent the status answer names.
    /// </summary>
    private string _userAgent = "TorleLix/6." + BaseProgram.PatchVersion;

    private string? _lastNotice;
    private long _announcedAppVersion;
    private int _announcedPatch;
    private readonly HashSet<string> _shownNews = [];

    /// <summary>
    /// Null until the first request ends.
    /// </summary>
    private bool? _connected;

    public bool getAPIServerConnected { get => _connected == true; private set => _connected = value; }

    private TorleLixUpdater()
    {
        var handler = new HttpClientHandler
        {
            AutomaticDecompression = DecompressionMethods.All,
        };
        // The proxy settings are read once, as MailHelper does.
        if (!string.IsNullOrEmpty(GlobalSettings.Settings.Proxy))
        {
            handler.Proxy = new WebProxy(GlobalSettings.Settings.Proxy)
            {
                Credentials = GlobalSettings.Settings.ProxyUser != ""
                    ? new NetworkCredential(GlobalSettings.Settings.ProxyUser, GlobalSettings.Settings.ProxyPasswd)
                    : null
            };
        }
        else
        {
            handler.Proxy = null;
        }
        _httpClient = new HttpClient(handler, disposeHandler: true)
        {
            Timeout = TimeSpan.FromSeconds(20)
        };
    }

    /// <summary>
    /// Runs first at every start. After the program was updated, resources cached by the former
    /// version are dropped, so that nothing of an older format is read.
    /// </summary>
    public static void HandleUpdateOnStart()
    {
        var cacheFolder = Path.Combine(AppContext.BaseDirectory, RESOURCE_FOLDER);
        var versionFile = Path.Combine(cacheFolder, CACHE_VERSION_FILE);
        var version = BaseProgram.VersionIdentifier;

        if (Directory.Exists(cacheFolder) && (!File.Exists(versionFile) || File.ReadAllText(versionFile) != version))
        {
            foreach (var file in Directory.GetFiles(cacheFolder))
                File.Delete(file);
        }

        Directory.CreateDirectory(cacheFolder);
        File.WriteAllText(versionFile, version);
    }

    public static void InvokeEvent(EventHandler? handler, object sender, EventArgs e)
    {
        // Before a front end exists (BaseProgram.Instance unset) the handlers are called directly.
        if (BaseProgram.Instance == null)
            handler?.Invoke(sender, e);
        else
            BaseProgram.InvokeEvent(handler, sender, e);
    }

    /// <summary>
    /// Fetches the status and reports notices, news and a newer version in the log; a WinForm
    /// front end (isWinForm) also shows a new notice in a message. An unreachable API only clears
    /// getAPIServerConnected, so the hourly check keeps running.
    /// </summary>
    public async Task UpdateStatus(bool isWinForm)
    {
        StatusResponse? status;
        try
        {
            using var request = createRequest(HttpMethod.Get, "status");
            using var response = await _httpClient.SendAsync(request).ConfigureAwait(false);
            getAPIServerConnected = true;
            response.EnsureSuccessStatusCode();
            status = await response.Content.ReadFromJsonAsync(SFSerializerContext.Default.StatusResponse).ConfigureAwait(false);
        }
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException or JsonException)
        {
            noteFailure(e);
            Log.GeneralLog.writeLog("Update status not available: " + e.Message, LogWeight.Debug);
            return;
        }

        if (status == null)
            return;

        if (!string.IsNullOrEmpty(status.UserAgent))
            _userAgent = status.UserAgent;

        if (!string.IsNullOrEmpty(status.Notice) && status.Notice != _lastNotice)
        {
            _lastNotice = status.Notice;
            Log.GeneralLog.writeLog("Notice: " + status.Notice, LogWeight.Info);
            if (isWinForm)
                BaseProgram.Instance?.ShowMessage(status.Notice, BaseProgram.VersionIdentifier, false);
        }

        foreach (var (id, text) in status.News)
        {
            if (_shownNews.Add(id))
                Log.GeneralLog.writeLog($"News: {text}", LogWeight.Info);
        }

        // A newer program version outranks a newer patch of this version; each is announced once.
        var appVersion = new Version(BaseProgram.GetFileVersion()).Major;
        if (status.AppVersion > appVersion)
        {
            if (status.AppVersion != _announcedAppVersion)
                Log.GeneralLog.writeLog($"TorleLix version {status.AppVersion} is available (running {BaseProgram.VersionIdentifier}).", LogWeight.Info);
            _announcedAppVersion = status.AppVersion;
        }
        else if (status.LatestVersionRelease > BaseProgram.PatchVersion)
        {
            if (status.LatestVersionRelease != _announcedPatch)
                Log.GeneralLog.writeLog($"Update v{appVersion}.{status.LatestVersionRelease} is available (running {BaseProgram.VersionIdentifier}).", LogWeight.Info);
            _announcedPatch = status.LatestVersionRelease;
        }
    }

    /// <summary>
    /// Sends the entry as an ErrorReport when the user allowed error reports. Throws when the
    /// report could not be delivered (also when the API is known to be unreachable; before the
    /// first request ends it is tried), so that
    /// LogEntry.send tries an identical entry again later.
    /// </summary>
    public void reportError(LogEntry entry, params string[] extra)
    {
        if (GlobalSettings.Settings.SendErrorMessages != SendErrorMessage.YES)
            return;
        if (_connected == false)
            throw new InvalidOperationException("The API server is not connected.");

        var info = new List<string>(extra);
        if (!string.IsNullOrEmpty(entry.Settings))
            info.Add(entry.Settings);

        var report = new ErrorReport
        {
            StackTrace = entry.Exception?.getExceptionDetails() ?? "",
            Version = BaseProgram.PatchVersion,
            AdditionalInfo = string.Join(Environment.NewLine, info),
            OperatingSystem = RuntimeInformation.OSDescription,
            Arch = RuntimeInformation.ProcessArchitecture.ToString(),
            ErrorText = entry.Entry,
            HWID = GlobalSettings.Settings.HWID ?? ""
        };

        try
        {
            using var request = createRequest(HttpMethod.Post, "error");
            request.Content = new StringContent(JsonSerializer.Serialize(report, SFSerializerContext.Default.ErrorReport),
                Encoding.UTF8, "application/json");
            using var response = _httpClient.Send(request);
            getAPIServerConnected = true;
            response.EnsureSuccessStatusCode();
        }
        catch (Exception e)
        {
            noteFailure(e);
            throw;
        }
    }

    /// <summary>
    /// Downloads the resource's text and returns what parser makes of it; a usable download is
    /// cached. When the download or its parsing fails, the cached copy is parsed instead, and
    /// without a cached copy the error is passed on.
    /// </summary>
    public async Task<T> updateResource<T>(RemoteResource resource, Func<string, T> parser)
    {
        var name = resource.ToString();
        var cacheFolder = Path.Combine(AppContext.BaseDirectory, RESOURCE_FOLDER);
        var cacheFile = Path.Combine(cacheFolder, name);

        try
        {
            using var request = createRequest(HttpMethod.Get, RESOURCE_FOLDER + "/" + name);
            using var response = await _httpClient.SendAsync(request).ConfigureAwait(false);
            getAPIServerConnected = true;
            response.EnsureSuccessStatusCode();
            var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            var result = parser(text);
            if (result is null)
                throw new InvalidDataException($"The resource {name} could not be read.");

            Directory.CreateDirectory(cacheFolder);
            var tempFile = cacheFile + ".tmp";
            await File.WriteAllTextAsync(tempFile, text).ConfigureAwait(false);
            File.Move(tempFile, cacheFile, true);
            return result;
        }
        catch (Exception e) when (File.Exists(cacheFile))
        {
            noteFailure(e);
            Log.GeneralLog.writeLog($"Using the cached copy of {name}: {e.Message}", LogWeight.Debug);
            return parser(await File.ReadAllTextAsync(cacheFile).ConfigureAwait(false));
        }
        catch (Exception e)
        {
            noteFailure(e);
            throw;
        }
    }

    /// <summary>
    /// Returns the players the API suggests for the scrapbook, or an empty list when the API is
    /// unreachable or answers with an error.
    /// </summary>
    public List<ScrapBookAdvice> getScrapbookAdvice(string server, string rawScrapbook, long rating)
    {
        if (!getAPIServerConnected)
            return [];

        var args = new ScrapBookAdviceArgs
        {
            Server = server,
            Scrapbook = rawScrapbook,
            MaxAttrs = rating
        };

        try
        {
            using var request = createRequest(HttpMethod.Post, "scrapbook");
            request.Content = new StringContent(JsonSerializer.Serialize(args, SFSerializerContext.Default.ScrapBookAdviceArgs),
                Encoding.UTF8, "application/json");
            using var response = _httpClient.Send(request);
            getAPIServerConnected = true;
            response.EnsureSuccessStatusCode();
            using var stream = response.Content.ReadAsStream();
            return JsonSerializer.Deserialize(stream, SFSerializerContext.Default.ListScrapBookAdvice) ?? [];
        }
        catch (Exception e)
        {
            noteFailure(e);
            Log.GeneralLog.writeLog("No scrapbook advice: " + e.Message, LogWeight.Debug);
            return [];
        }
    }

    private HttpRequestMessage createRequest(HttpMethod method, string path)
    {
        // The base address is read on every request; a trailing slash keeps its last segment.
        var address = GlobalSettings.Settings.ApiAddress;
        if (!address.EndsWith('/'))
            address += "/";

        var request = new HttpRequestMessage(method, new Uri(new Uri(address), path));
        request.Headers.TryAddWithoutValidation("user-agent", _userAgent);
        return request;
    }

    /// <summary>
    /// A request that got no answer at all (no connection, timeout) marks the API as unreachable.
    /// </summary>
    private void noteFailure(Exception e)
    {
        if (e is HttpRequestException { StatusCode: null } or TaskCanceledException)
            getAPIServerConnected = false;
    }
}
