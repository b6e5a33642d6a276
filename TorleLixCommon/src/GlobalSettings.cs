/*
 * The program-wide settings, kept in the COMMON section of Acc.ini (a special block that is no
 * account): wait times, the night sleep window, notifications, logging, proxy, simulation and item
 * options, the bot maker's API address and the remote service. There is one shared instance,
 * built on first use. Each property reads and writes its key like the account settings do; a key
 * missing from the file reads as its validator's default. Changes are written into the INI data
 * and a save is requested.
 */
using System.Globalization;
using System.Reflection;

namespace TorleLix.Common;

public class GlobalSettings : SettingBase
{
    /// <summary>
    /// The INI section of the common settings; IniFile treats it as a special block.
    /// </summary>
    private const string BLOCK = "COMMON";

    private static readonly Lazy<GlobalSettings> _settings = new(() => new GlobalSettings());

    /// <summary>
    /// Building the instance touches neither IniFile nor Log, so the logger may read it during its
    /// own type initialisation.
    /// </summary>
    public static GlobalSettings Settings => _settings.Value;

    /// <summary>
    /// Set while this thread reads the INI file through a property. The first read creates
    /// IniFile, whose loading may start the logger, which reads these settings again; such nested
    /// reads get the defaults instead of entering IniFile a second time.
    /// </summary>
    [ThreadStatic]
    private static bool _reading;

    /// <summary>
    /// The version stored by the program that wrote the file before this run. Taken on the first
    /// read of Version, when the file is stamped with the running version, so that the account
    /// migrations run against the old version in this run only.
    /// </summary>
    private readonly Lazy<string> _versionAtStart;

    private GlobalSettings() : base(BLOCK, true, typeof(GlobalSettings).GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
    {
        _versionAtStart = new Lazy<string>(() =>
        {
            var running = BaseProgram.GetFileVersion();
            // A file without a version was not written by an older program, so nothing is migrated.
            var stored = HasSetting(_blockname, _propertyKeyMap["Version"]) ? getSetting(_propertyKeyMap["Version"]) : running;
            changeValue(_propertyKeyMap["Version"], running);
            return stored;
        });
    }

    #region Properties

    /// <summary>
    /// The program version that wrote the file before this run (see _versionAtStart); the file
    /// itself then holds the running version.
    /// </summary>
    [Setting("VERSION", false), TypeValidation(typeof(Version), "4.0.0.0")]
    public string Version
    {
        get { return _versionAtStart.Value; }
    }

    [Setting("CRYPKEY", false), TypeValidation(typeof(string), ""), SensitiveUserData]
    public string CryptoKey
    {
        // The key an account uses while its own CRYPKEY is empty.
        get { return getSetting(_propertyKeyMap["CryptoKey"]); }
        set { changeValue(_propertyKeyMap["CryptoKey"], value); }
    }

    [Setting("HWID", false), TypeValidation(typeof(string), ""), SensitiveUserData]
    public string HWID
    {
        get { return getSetting(_propertyKeyMap["HWID"]); }
        set { changeValue(_propertyKeyMap["HWID"], value); }
    }

    [Setting("API.ADDRESS", false), TypeValidation(typeof(string), "https://botservice.example/api/")]
    public string ApiAddress
    {
        // Base address of the bot maker's web API; the paths below it are appended as given, so
        // the address ends with '/'.
        get { return getSetting(_propertyKeyMap["ApiAddress"]); }
        set { changeValue(_propertyKeyMap["ApiAddress"], value); }
    }

    [Setting("UPDATE.HOURLY"), BooleanValidation(true)]
    public bool CheckHourlyUpdates
    {
        get { return getSetting(_propertyKeyMap["CheckHourlyUpdates"]) == "1"; }
        set { changeValue(_propertyKeyMap["CheckHourlyUpdates"], (value ? 1 : 0).ToString()); }
    }

    [Setting("GLOBALDEBUG"), BooleanValidation]
    public bool GLOBALDEBUG
    {
        // Logs every weight, down to UnderTrace.
        get { return getSetting(_propertyKeyMap["GLOBALDEBUG"]) == "1"; }
        set { changeValue(_propertyKeyMap["GLOBALDEBUG"], (value ? 1 : 0).ToString()); }
    }

    [Setting("GLOBALDSKIN"), BooleanValidation]
    public bool GLOBALDSKIN
    {
        // Dark design of the notification mails.
        get { return getSetting(_propertyKeyMap["GLOBALDSKIN"]) == "1"; }
        set { changeValue(_propertyKeyMap["GLOBALDSKIN"], (value ? 1 : 0).ToString()); }
    }

    [Setting("WAITTIME.MIN"), NumberValidation(0, 600000, 0, 1000)]
    public int MinWaitTime
    {
        // Milliseconds, lower bound of the random pause between actions.
        get { return int.Parse(getSetting(_propertyKeyMap["MinWaitTime"])); }
        set { changeValue(_propertyKeyMap["MinWaitTime"], value.ToString()); }
    }

    [Setting("WAITTIME.MAX"), NumberValidation(0, 600000, 0, 3000)]
    public int MaxWaitTime
    {
        // Milliseconds, upper bound of the random pause between actions.
        get { return int.Parse(getSetting(_propertyKeyMap["MaxWaitTime"])); }
        set { changeValue(_propertyKeyMap["MaxWaitTime"], value.ToString()); }
    }

    [Setting("WAITTIME.LOGIN"), NumberValidation(0, 600000, 0, 2000)]
    public int LoginWaitTime
    {
        // Milliseconds waited before each account is started.
        get { return int.Parse(getSetting(_propertyKeyMap["LoginWaitTime"])); }
        set { changeValue(_propertyKeyMap["LoginWaitTime"], value.ToString()); }
    }

    [Setting("ARENA.WAITTIME.MIN"), NumberValidation(10, 1440, 0, 11)]
    public int ArenaMinWaitTime
    {
        // Minutes after the arena's own ten-minute pause, lower bound.
        get { return int.Parse(getSetting(_propertyKeyMap["ArenaMinWaitTime"])); }
        set { changeValue(_propertyKeyMap["ArenaMinWaitTime"], value.ToString()); }
    }

    [Setting("ARENA.WAITTIME.MAX"), NumberValidation(10, 1440, 0, 15)]
    public int ArenaMaxWaitTime
    {
        get { return int.Parse(getSetting(_propertyKeyMap["ArenaMaxWaitTime"])); }
        set { changeValue(_propertyKeyMap["ArenaMaxWaitTime"], value.ToString()); }
    }

    [Setting("ARENA.MINCHANCE"), NumberValidation(0, 100, 0, 50)]
    public int MinArenaChance
    {
        // Percent; an opponent is attacked only with a simulated win chance above it.
        get { return int.Parse(getSetting(_propertyKeyMap["MinArenaChance"])); }
        set { changeValue(_propertyKeyMap["MinArenaChance"], value.ToString()); }
    }

    [Setting("SLEEP.NIGHT"), BooleanValidation]
    public bool SleepNight
    {
        get { return getSetting(_propertyKeyMap["SleepNight"]) == "1"; }
        set { changeValue(_propertyKeyMap["SleepNight"], (value ? 1 : 0).ToString()); }
    }

    [Setting("SLEEP.NIGHT.START"), TimeSpanValidation(0, (int)TimeSpan.MillisecondsPerDay, (int)TimeSpan.MillisecondsPerHour)]
    public TimeSpan SleepNightStart
    {
        // Time of day; the window may cross midnight.
        get { return TimeSpan.Parse(getSetting(_propertyKeyMap["SleepNightStart"])); }
        set { changeValue(_propertyKeyMap["SleepNightStart"], value.ToString()); }
    }

    [Setting("SLEEP.NIGHT.END"), TimeSpanValidation(0, (int)TimeSpan.MillisecondsPerDay, (int)TimeSpan.MillisecondsPerHour * 7)]
    public TimeSpan SleepNightEnd
    {
        get { return TimeSpan.Parse(getSetting(_propertyKeyMap["SleepNightEnd"])); }
        set { changeValue(_propertyKeyMap["SleepNightEnd"], value.ToString()); }
    }

    /// <summary>
    /// True while night sleep is on and the local time of day lies in its window, both ends
    /// included. Equal start and end make an empty window.
    /// </summary>
    public bool IsCurrentlySleepNightTime
    {
        get { return SleepNight && DateTime.Now.TimeOfDay.isTimeBetween(SleepNightStart, SleepNightEnd); }
    }

    [Setting("NOTIFY.TYPE"), EnumValidation(typeof(NotifyType), (int)NotifyType.Email)]
    public NotifyType NotifyType
    {
        get { return Enum.Parse<NotifyType>(getSetting(_propertyKeyMap["NotifyType"]), ignoreCase: true); }
        set { changeValue(_propertyKeyMap["NotifyType"], value.ToString()); }
    }

    [Setting("NOTIFY.EMAIL"), TypeValidation(typeof(string), ""), SensitiveUserData]
    public string NotifyEmail
    {
        get { return getSetting(_propertyKeyMap["NotifyEmail"]); }
        set { changeValue(_propertyKeyMap["NotifyEmail"], value); }
    }

    [Setting("NOTIFY.INTERVAL"), TimeSpanValidation(0, (int)TimeSpan.MillisecondsPerDay, 0)]
    public TimeSpan NotifyInterval
    {
        // Zero turns the notification mails off.
        get { return TimeSpan.Parse(getSetting(_propertyKeyMap["NotifyInterval"])); }
        set { changeValue(_propertyKeyMap["NotifyInterval"], value.ToString()); }
    }

    [Setting("NOTIFY.LEVEL"), EnumValidation(typeof(LogWeight), (int)LogWeight.Info)]
    public LogWeight NotifyLevel
    {
        // Lowest weight that is logged and mailed.
        get { return Enum.Parse<LogWeight>(getSetting(_propertyKeyMap["NotifyLevel"]), ignoreCase: true); }
        set { changeValue(_propertyKeyMap["NotifyLevel"], value.ToString()); }
    }

    [Setting("NOTIFY.PROGRESS"), BooleanValidation]
    public bool SendProgress
    {
        // Daily progress mail.
        get { return getSetting(_propertyKeyMap["SendProgress"]) == "1"; }
        set { changeValue(_propertyKeyMap["SendProgress"], (value ? 1 : 0).ToString()); }
    }

    [Setting("ERRORREPORTS"), EnumValidation(typeof(SendErrorMessage), (int)SendErrorMessage.YES)]
    public SendErrorMessage SendErrorMessages
    {
        // Whether errors are reported to the bot maker's API (with anonymized settings).
        get { return Enum.Parse<SendErrorMessage>(getSetting(_propertyKeyMap["SendErrorMessages"]), ignoreCase: true); }
        set { changeValue(_propertyKeyMap["SendErrorMessages"], value.ToString()); }
    }

    [Setting("LOG.MAXBYTES"), NumberValidation(0, long.MaxValue, 0, 10485760)]
    public long MaxLogBytesCount
    {
        // Size at which a log file is rotated; 0 turns rotation off.
        get { return long.Parse(getSetting(_propertyKeyMap["MaxLogBytesCount"])); }
        set { changeValue(_propertyKeyMap["MaxLogBytesCount"], value.ToString()); }
    }

    [Setting("LOG.MAXHISTORY"), NumberValidation(0, 1000, 0, 5)]
    public int MaxHistoryLogFileCount
    {
        // Rotated log files kept per log.
        get { return int.Parse(getSetting(_propertyKeyMap["MaxHistoryLogFileCount"])); }
        set { changeValue(_propertyKeyMap["MaxHistoryLogFileCount"], value.ToString()); }
    }

    [Setting("PROXY"), TypeValidation(typeof(string), "")]
    public string Proxy
    {
        // Proxy address for web requests; empty means none.
        get { return getSetting(_propertyKeyMap["Proxy"]); }
        set { changeValue(_propertyKeyMap["Proxy"], value); }
    }

    [Setting("PROXY.USER"), TypeValidation(typeof(string), "")]
    public string ProxyUser
    {
        get { return getSetting(_propertyKeyMap["ProxyUser"]); }
        set { changeValue(_propertyKeyMap["ProxyUser"], value); }
    }

    [Setting("PROXY.PASSWORD"), TypeValidation(typeof(string), ""), SensitiveUserData]
    public string ProxyPasswd
    {
        get { return getSetting(_propertyKeyMap["ProxyPasswd"]); }
        set { changeValue(_propertyKeyMap["ProxyPasswd"], value); }
    }

    [Setting("CACHING"), BooleanValidation(true)]
    public bool UseCaching
    {
        // Read once, when the store and the fight simulator are first built.
        get { return getSetting(_propertyKeyMap["UseCaching"]) == "1"; }
        set { changeValue(_propertyKeyMap["UseCaching"], (value ? 1 : 0).ToString()); }
    }

    [Setting("SIMULATION.NEW"), BooleanValidation(true)]
    public bool EnableNewSimulation
    {
        get { return getSetting(_propertyKeyMap["EnableNewSimulation"]) == "1"; }
        set { changeValue(_propertyKeyMap["EnableNewSimulation"], (value ? 1 : 0).ToString()); }
    }

    [Setting("SIMULATION.RELATIVELEVEL"), NumberValidation(-100, 100)]
    public int SimulationRelativeLevel
    {
        // Added to the level of the simulated fighter.
        get { return int.Parse(getSetting(_propertyKeyMap["SimulationRelativeLevel"])); }
        set { changeValue(_propertyKeyMap["SimulationRelativeLevel"], value.ToString()); }
    }

    [Setting("ITEMS.RESTRICTLUCK"), BooleanValidation]
    public bool RestrictLuckItems
    {
        get { return getSetting(_propertyKeyMap["RestrictLuckItems"]) == "1"; }
        set { changeValue(_propertyKeyMap["RestrictLuckItems"], (value ? 1 : 0).ToString()); }
    }

    [Setting("ITEMS.RESTRICTLUCK.LEVELDIFF"), NumberValidation(0, 1000)]
    public int RestrictLuckItemsLevelDiff
    {
        // Levels added to the character's level for the luck cap.
        get { return int.Parse(getSetting(_propertyKeyMap["RestrictLuckItemsLevelDiff"])); }
        set { changeValue(_propertyKeyMap["RestrictLuckItemsLevelDiff"], value.ToString()); }
    }

    [Setting("TAVERN.SMART.MOD"), NumberValidation(0, 10, 2, 1)]
    public double SmartMod
    {
        // Factor on the stored quest averages in the smart tavern mode; invariant culture as the
        // account's averages.
        get { return double.Parse(getSetting(_propertyKeyMap["SmartMod"]), CultureInfo.InvariantCulture); }
        set { changeValue(_propertyKeyMap["SmartMod"], Math.Round(value, 2).ToString(CultureInfo.InvariantCulture)); }
    }

    [Setting("IDLEGAME.GROUPLOG"), BooleanValidation]
    public bool IdleGameGroupLog
    {
        // Leaves out the log line of each single idle game upgrade.
        get { return getSetting(_propertyKeyMap["IdleGameGroupLog"]) == "1"; }
        set { changeValue(_propertyKeyMap["IdleGameGroupLog"], (value ? 1 : 0).ToString()); }
    }

    [Setting("MAIL.COUNTALLUNREAD"), BooleanValidation]
    public bool CountAllUnreadMessages
    {
        // Counts every unread mail, not only the normal ones.
        get { return getSetting(_propertyKeyMap["CountAllUnreadMessages"]) == "1"; }
        set { changeValue(_propertyKeyMap["CountAllUnreadMessages"], (value ? 1 : 0).ToString()); }
    }

    [Setting("REMOTE.ADDRESS", false), IpValidation(true)]
    public string RemoteAddress
    {
        // Address the remote service listens on: a loopback address or one of this host's.
        get { return getSetting(_propertyKeyMap["RemoteAddress"]); }
        set { changeValue(_propertyKeyMap["RemoteAddress"], value); }
    }

    [Setting("REMOTE.PORT", false), NumberValidation(0, 65535)]
    public int RemotePort
    {
        // 0 keeps the remote service off.
        get { return int.Parse(getSetting(_propertyKeyMap["RemotePort"])); }
        set { changeValue(_propertyKeyMap["RemotePort"], value.ToString()); }
    }

    [Setting("REMOTE.USER", false), TypeValidation(typeof(string), "")]
    public string RemoteUser
    {
        get { return getSetting(_propertyKeyMap["RemoteUser"]); }
        set { changeValue(_propertyKeyMap["RemoteUser"], value); }
    }

    [Setting("REMOTE.PASSWORD", false), TypeValidation(typeof(string), ""), SensitiveUserData]
    public string RemotePassword
    {
        get { return getSetting(_propertyKeyMap["RemotePassword"]); }
        set { changeValue(_propertyKeyMap["RemotePassword"], value); }
    }

    #endregion

    private string getSetting(string key)
    {
        if (_reading)
            return getValidator(key)?.DefaultValue ?? string.Empty;

        _reading = true;
        try
        {
            return GetValue(_blockname, key);
        }
        finally
        {
            _reading = false;
        }
    }

    /// <summary>
    /// Common settings change rarely, so each change asks for the file to be saved.
    /// </summary>
    private void changeValue(string key, string newValue)
    {
        changeValue(_blockname, key, newValue);
        IniFile.Instance.RequestSave();
    }
}
