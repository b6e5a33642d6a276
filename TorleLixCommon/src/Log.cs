/*
 * Collects log entries for named loggers, filters them against a process-wide minimum weight and
 * appends them to one text file per logger. Each Log registers itself in a static name-keyed table
 * when constructed. It replaces any earlier logger with the same name and closes that logger's
 * writer, and the static writeLog routes entries to a logger by that name. Entries stay in a
 * bounded in-memory list and reach the file either at once or in batches, with size-based rotation
 * and pruning of old rotated files. LogEntry splits its text into indented single-line entries and
 * may report warnings and errors once per distinct text; extension methods add weight-specific
 * shortcuts.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Resources;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Net.Http.Headers;
using TorleLix.Updater;

namespace TorleLix.Common;

/// <summary>
/// Eine Klasse um Loggedaten zu sammeln und zu Verwalten
/// </summary>
public class Log : BaseClass, ILogger
{
    /// <summary>
    /// Maximale Anzahl an Einträgen
    /// </summary>
    public const int MAX_ENTRIES = 1000;
    /// <summary>
    /// Slack above MAX_ENTRIES before trimming: the list is trimmed only once it exceeds 1005
    /// entries. At 1006 the oldest 6 are removed (in batch mode they are written first), leaving
    /// 1000.
    /// </summary>
    public const int SAVE_BATCH_SIZE = 5;
    /// <summary>
    /// Process-wide switch, set by GetLogName when creating the local logs folder throws
    /// UnauthorizedAccessException; from then on every logger writes under the app-data logs
    /// folder.
    /// </summary>
    private static bool AppDataLogging = false;
    public static bool GlobDeb { get; set; }

    /// <summary>
    /// Registered loggers keyed by their sanitized Name, so a lookup must use the name with '/'
    /// already turned into '_'. A plain Dictionary, used without locking.
    /// </summary>
    private static readonly Dictionary<string, Log> _logObjects = new();
    private static LogWeight _minWeight;
    /// <summary>
    /// Static field initializers run in textual order, so _logObjects exists before this logger
    /// registers itself in it; this logger writes straight to disk and shows notifications.
    /// </summary>
    public static ILogger GeneralLog { get; private set; } = new Log("General", true, true);

    /// <summary>
    /// Ereignis wird ausgelöst, wenn ein neuer Logintrag hinzugefügt wird.
    /// </summary>
    public event EventHandler<GenericEventArgs<LogEntry>>? OnNewEntry;

    /// <summary>
    /// Ereignis wird ausgelöst, wenn ein neuer Logintrag hinzugefügt wird.
    /// </summary>
    public static event EventHandler<GenericEventArgs<LogEntry>>? OnAnyNewEntry;

    /// <summary>
    /// Runs after the field initializers, so GeneralLog is already created when the threshold is
    /// set. In global debug mode the threshold drops to UnderTrace; otherwise NotifyLevel is used,
    /// subject to the clamping in Minweight.
    /// </summary>
    static Log()
    {
        if (GlobalSettings.Settings.GLOBALDEBUG) { GlobDeb = true; }

        if (GlobalSettings.Settings.GLOBALDEBUG)
            Minweight = LogWeight.UnderTrace;
        else
            Minweight = GlobalSettings.Settings.NotifyLevel;
    }

    /// <summary>
    /// Returns an array copy; later registrations or replacements do not change it.
    /// </summary>
    public static Log[] LogObjects => [.. _logObjects.Values];

    public List<LogEntry> Entries { get; private set; }

    /// <summary>
    /// writeDirectlyToDisk and Entries are set before WriteStartHeader because its failure path
    /// logs through writeLog, which reads both.
    /// </summary>
    public Log(string name, bool notify, bool writeDirectlyToDisk = false) : base("Log")
    {
        this.writeDirectlyToDisk = writeDirectlyToDisk;

        try
        {
            Name = name;
            ShowNotifications = notify;

            // A logger with the same sanitized name is replaced. Only its file writer is closed,
            // its in-memory entries are not saved, and it drops out of the table.
            if (_logObjects.TryGetValue(Name, out var logger))
            {
                logger._writer?.Close();
                _logObjects.Remove(Name);
            }

            Entries = [];
            WriteStartHeader();
            _logObjects.Add(Name, this);
        }
        catch (Exception ex)
        {
            // Construction does not throw; failures go to the updater's error report instead, and
            // if the failure comes before the Add the logger is not registered.
            TorleLixUpdater.Instance.reportError(new LogEntry(LogSource.Core, LogWeight.Error,
                "Fehler in Log!", "HeavyLogEx", ex, false, false), []);
        }
    }
    /// <summary>
    /// Gets or sets the minimal weight of the entries to be written.
    /// </summary>

    public static LogWeight Minweight
    {
        get
        {
            // A stored value below Debug survives only while GLOBALDEBUG is true (null settings
            // count as false); otherwise it is raised to Debug and stored.
            if (_minWeight < LogWeight.Debug)
            {
                if (GlobalSettings.Settings is not { GLOBALDEBUG: true })
                    _minWeight = LogWeight.Debug;
            }
            return _minWeight;
        }
        set
        {
            // Values below Debug are silently ignored unless GLOBALDEBUG is on, so the previous
            // threshold stays.
            if (value >= LogWeight.Debug ||
                GlobalSettings.Settings is { GLOBALDEBUG: true })
                _minWeight = value;
        }
    }

    /// <summary>
    /// Entscheidet, ob bei einer neuen Nachricht im Log ein Tray-Alert ausgelöst wird.
    /// To decide whether to give a Tray-Alert on new Log-Entries
    /// </summary>
    public bool ShowNotifications { get; private set; }


    /// <summary>
    /// Copies Entries without taking its lock, then flattens each entry into its single-line
    /// entries, so one entry with three text lines yields three items.
    /// </summary>
    public List<LogEntry> MultiLineEntries => Entries.ToList().SelectMany(e => e.MultiLines).ToList();


    /// <summary>
    /// Schreibt in den Log
    /// </summary>
    /// <param name="logname">The Name of the Logger</param>
    /// <param name="entry">Text, der geschrieben werden soll</param>
    /// <param name="weight">Gewichtung des Eintrags</param>
    /// <param name="ex">ggf. Exception</param>
    public static void writeLog(string logname, string entry, LogWeight weight, LogSource source, Exception? ex = null, bool suppressReporting = false)
    {
        // Unknown names are dropped silently; no logger is created for them.
        if (_logObjects.TryGetValue(logname, out var logger))
        {
            logger.writeLog(entry, weight, source, ex, suppressReporting);
        }
    }

    /// <summary>
    /// Builds the settings text attached to Warn-and-above entries: the anonymized global settings
    /// and, for any logger but GeneralLog, a newline plus the anonymized settings of the first
    /// account whose Settings.Block equals this Name. With no such account only the newline is
    /// added; below Warn the result is empty.
    /// </summary>
    private string CreateSettingsForLogEntry(LogWeight weight)
    {
        var settings = "";
        if (weight >= LogWeight.Warn)
        {
            settings += GlobalSettings.Settings.Anonymize();
            if (this != GeneralLog)
            {
                var accountSettings = Bot.CurrentBot.ThreadSafeAccounts.Where(a => a.Settings.Block == Name)
                    .Select(a => a.Settings).FirstOrDefault();
                settings += Environment.NewLine + accountSettings?.Anonymize();
            }
        }
        return settings;
    }

    /// <summary>
    /// Schreibt in den Log
    /// </summary>
    /// <param name="entry">Text, der geschrieben werden soll</param>
    /// <param name="weight">Gewichtung des Eintrags</param>
    /// <param name="ex">ggf. Exception</param>
    public LogEntry? writeLog(Lazy<string> entry, LogWeight weight, LogSource source, Exception? ex, bool suppressReporting)
    {
        // Entries carrying a ThreadAbortException are dropped and yield null.
        if (ex is ThreadAbortException)
            return null;

        try
        {
            // The text is read from the Lazy only inside this branch, so it is built only for
            // entries that pass the filter.
            if (weight >= Minweight || GlobalSettings.Settings.GLOBALDEBUG)
            {
                // Only leading and trailing '\n' are stripped; a '\r' at either end stays.
                var textToUse = entry.Value.Trim('\n');
                // Creating the entry may already send an error report (see the LogEntry
                // constructor), before the lock is taken.
                LogEntry lne = new LogEntry(source, weight, textToUse, Name, ex, suppressReporting, ShowNotifications, false, CreateSettingsForLogEntry(weight));

                // The lock serializes appends, trims and the file writes made under it for this
                // logger.
                lock (Entries)
                {
                    Entries.Add(lne);

                    if (writeDirectlyToDisk)
                    {
                        // Direct mode writes each entry at once, so the trim below only drops
                        // entries already on disk.
                        saveInternal(new List<LogEntry> { lne });
                        if (Entries.Count > MAX_ENTRIES + SAVE_BATCH_SIZE)
                        {
                            Entries.RemoveRange(0, Entries.Count - MAX_ENTRIES);
                        }
                    }
                    else if (Entries.Count > MAX_ENTRIES + SAVE_BATCH_SIZE)
                    {
                        // Schreibe ältere Einträge in die Datei
                        var olderEntries = Entries.GetRange(0, Entries.Count - MAX_ENTRIES);
                        // Batch mode writes the overflow, oldest first, before removing it; the
                        // 1000 entries that remain reach the file only through CloseLog.
                        saveInternal(olderEntries);
                        Entries.RemoveRange(0, Entries.Count - MAX_ENTRIES);
                    }
                }
                // Events are raised outside the lock: this logger's event first, then the static
                // one, both with this logger as sender.
                BaseProgram.InvokeEvent(OnNewEntry, this, new GenericEventArgs<LogEntry> { Value = lne });
                BaseProgram.InvokeEvent(OnAnyNewEntry, this, new GenericEventArgs<LogEntry> { Value = lne });

                return lne;
            }
            return null;
        }
        catch (Exception logError)
        {
            // Failures while logging go to the updater instead of being logged again, and null is
            // returned.
            TorleLixUpdater.Instance.reportError(new LogEntry(LogSource.Core, LogWeight.Error, "Fehler in WriteLog! - LogEntry",
                "errorLogEx", logError, false), []);
            return null;
        }
    }

    /// <summary>
    /// Wraps the text in a Lazy so both overloads share one path; it returns what that path
    /// returns, including null for filtered or failed entries.
    /// </summary>
    public LogEntry writeLog(string entry, LogWeight weight, LogSource source, Exception? ex, bool suppressReporting)
        => writeLog(new Lazy<string>(() => entry), weight, source, ex, suppressReporting);

    /// <summary>
    /// A call with only an exception binds here rather than to the overload with the optional flag;
    /// both log the exception message at Error from Core.
    /// </summary>
    public LogEntry writeLog(Exception ex)
    {
        return writeLog(ex.Message, LogWeight.Error, LogSource.Core, ex, false);
    }

    public LogEntry writeLog(Exception ex, bool suppressReporting = false)
    {
        return writeLog(ex.Message, LogWeight.Error, LogSource.Core, ex, suppressReporting);
    }

    /// <summary>
    /// Closes every registered logger's file; the loggers stay registered.
    /// </summary>
    public static void Close()
    {
        foreach (var logger in _logObjects.Values)
        {
            logger.CloseLog();
        }
    }

    /// <summary>
    /// Closes the Log-Object
    /// </summary>
    public void CloseLog()
    {
        // A closed StreamWriter reports a null BaseStream, so this skips loggers whose file is
        // already closed or was never opened.
        if (_writer?.BaseStream != null)
        {

            // Batch-mode logs write all in-memory entries here, split into single lines, and the
            // writer is disposed when the block ends.
            using (_writer)
            {
                // A log written directly to disk holds its entries already.
                if (!writeDirectlyToDisk)
                    saveInternal(MultiLineEntries);

                try
                {
                    // A failed write of the closing marker is ignored.
                    _writer.WriteLine("######################### Closed ############################");
                }
                catch (Exception)
                {
                }
            }
        }

        _writer?.Close();
    }

    public string Name
    {
        get { return _name; }
        // The registry key and the file name both start from this sanitized form.
        private set { _name = value.Replace("/", "_"); }
    }

    private readonly bool writeDirectlyToDisk;
    private string _name;

    private StreamWriter? _writer;
    /// <summary>
    /// Set while WriteStartHeader reports its own open failure, so a nested writeLog that reaches
    /// saveInternal and WriteStartHeader again returns at once instead of recursing.
    /// </summary>
    private bool _openFailing;

    /// <summary>
    /// Resolves this logger's file path and creates a logs folder when needed. The local folder is
    /// tried first; only an UnauthorizedAccessException switches to the app-data folder, and other
    /// exceptions reach the caller.
    /// </summary>
    private string GetLogName()
    {
        if (!Directory.Exists("logs"))
        {
            if (!AppDataLogging || !Directory.Exists(Path.Combine(CommonConstants.PathAppDataTorleLix, "logs")))
            {
                try
                {
                    Directory.CreateDirectory("logs");
                }
                catch (UnauthorizedAccessException)
                {
                    AppDataLogging = true;
                    Directory.CreateDirectory(Path.Combine(CommonConstants.PathAppDataTorleLix, "logs"));
                }
            }
        }
        // Invalid characters at the ends are dropped, those in the middle become "_".
        var logName = string.Join("_", Name.Trim(Path.GetInvalidFileNameChars()).Split(Path.GetInvalidFileNameChars()));
        // On Windows, where ':' is invalid in file names, a Name of ":a:b" has become "a_b" before
        // this second trim.
        logName = logName.Trim(Path.GetInvalidPathChars());

        // The local path is relative, so it depends on the current working directory.
        return !AppDataLogging
            ? $".{Path.DirectorySeparatorChar}logs{Path.DirectorySeparatorChar}" + logName + ".log"
            : Path.Combine(CommonConstants.PathAppDataTorleLix, "logs", logName + ".log");
    }

    /// <summary>
    /// Opens the file for appending with AutoFlush, so every write reaches the file at once. It
    /// then writes a header with the logger name, start time and program version; any earlier open
    /// writer is closed first.
    /// </summary>
    private void WriteStartHeader()
    {
        try
        {
            var logName = GetLogName();

            if (_writer is { BaseStream: not null })
                _writer.Close();

            _writer = new StreamWriter(logName, true, Encoding.Default, 1024 /*1KB Buffer*/)
            {
                AutoFlush = true
            };
            _writer.WriteLine("#####################################################");
            _writer.WriteLine($"#### {Properties.Resources.LogFor}: {Name}");
            _writer.WriteLine($"#### {Properties.Resources.LogStart}: {DateTime.Now}");
            _writer.WriteLine($"#### {Properties.Resources.BotVersion}: {BaseProgram.VersionIdentifier}");
            _writer.WriteLine("#####################################################");
        }
        catch (Exception ex)
        {
            // The entry's own write finds no file either and must not try to open it again.
            if (_openFailing)
                return;
            _openFailing = true;
            writeLog(string.Format(Properties.Resources.WriteLogFileError, ex.Message), LogWeight.Error, LogSource.Core, null, false);
            _openFailing = false;
        }
    }

    /// <summary>
    /// Rotates the file by size, reopens it if needed and appends each entry as "yyyyMMdd HH:mm:ss
    /// Weight Source text", plus exception details when present. Rotation happens only when
    /// MaxLogBytesCount is positive and the file has reached it. The length is checked again under
    /// the writer's lock.
    /// </summary>
    private void saveInternal(List<LogEntry> toSaveList)
    {
        if (GlobalSettings.Settings.MaxLogBytesCount > 0)
        {
            if (_writer?.BaseStream != null)
            {
                var len = _writer?.BaseStream.Length;
                var MaxLogBytesCount = GlobalSettings.Settings.MaxLogBytesCount;

                if (len >= MaxLogBytesCount)
                {
                    bool hatRotiert = false;
                    var filename = GetLogName();
                    var dir = Path.GetDirectoryName(filename);
                    var filenameWoExt = Path.GetFileNameWithoutExtension(filename) + "_";
                    lock (_writer)
                    {
                        if (GlobalSettings.Settings.MaxLogBytesCount > 0 && _writer.BaseStream != null)
                        {
                            var newLen = _writer.BaseStream.Length;
                            if (newLen >= GlobalSettings.Settings.MaxLogBytesCount)
                            {
                                _writer.Close();
                                _writer = null;
                                // The current file is renamed in the same folder to its name plus
                                // "_" and a yyyyMMddHHmmss timestamp, e.g. General.log becomes
                                // General_ followed by the timestamp and .log; the writer stays
                                // null until it is reopened below.
                                File.Move(filename,Path
                                    .GetDirectoryName(filename) + Path.DirectorySeparatorChar + filenameWoExt +
                                    DateTime.Now.ToString("yyyyMMddHHmmss") + Path.GetExtension(filename));
                                hatRotiert = true;
                            }
                        }
                    }

                    if (hatRotiert)
                    {
                        var dirInfo = new DirectoryInfo(dir);
                        // Rotated files matching name_* are sorted newest first by write time, and
                        // those beyond MaxHistoryLogFileCount are deleted. A failed delete is
                        // logged to GeneralLog and the loop continues.
                        var filesToDelete = dirInfo.EnumerateFiles(filenameWoExt + "*").OrderByDescending(file => file.LastWriteTime)
                            .Skip(GlobalSettings.Settings.MaxHistoryLogFileCount);
                        foreach (var file in filesToDelete)
                        {
                            try
                            {
                                file.Delete();
                            }
                            catch (Exception ex)
                            {
                                GeneralLog.writeLog("Couldn't discard old log files. Reason: " + ex.Message, LogWeight.Error, LogSource.Core, ex);
                            }
                        }
                    }
                }
            }
        }


        // After rotation or an earlier close the writer is null or closed, so a new file with a
        // fresh header is opened before writing.
        if (_writer != null)
        {
            lock (_writer)
            {
                if (_writer?.BaseStream == null)
                {
                    WriteStartHeader();
                }
            }
        }
        else
            WriteStartHeader();

        // The file could not be opened: the entries stay in memory only.
        if (_writer == null)
            return;

        var zeile = new StringBuilder();
        foreach (var entry in toSaveList)
        {
            zeile.Append(entry.Time.ToString("yyyyMMdd HH:mm:ss"));
            zeile.Append(" ");
            zeile.Append(entry.Weight.ToString());
            zeile.Append(" ");
            zeile.Append(entry.Source.ToString());
            zeile.Append(" ");
            zeile.Append(entry.Entry);
            zeile.AppendLine();

            if (entry.Exception != null)
            {
                zeile.AppendLine(entry.Exception.getExceptionDetails());
            }

            // Each entry is written under the writer's lock; a failed write ends the call, and the
            // rest of the batch is not written.
            lock (_writer)
            {
                try
                {
                    _writer.Write(zeile.ToString());
                }
                catch (Exception)
                {
                    return;
                }
            }

            zeile.Clear();
        }
    }
    /// <summary>
    /// Speichert eine Reihe von LogEnties in Datei
    /// </summary>
    /// <param name="entries">Zeile, zu speichernde Zeilen</param>
    /// <param name="filename">Dateiname</param>
    public static void saveLogEntries(IEnumerable<LogEntry> entries, string filename)
    {
        // Creates or overwrites the file and writes each entry in saveInternal's line format,
        // followed by an exception-details line for every entry.
        using (var writer = new StreamWriter(filename))
        {
            foreach (var entry in entries)
            {
                writer.Write(entry.Time.ToString("yyyyMMdd HH:mm:ss"));
                writer.Write(" ");
                writer.Write(entry.Weight.ToString());
                writer.Write(" ");
                writer.Write(entry.Source.ToString());
                writer.Write(" ");
                writer.Write(entry.Entry);
                writer.WriteLine();
                writer.WriteLine(entry.Exception.getExceptionDetails());
            }
        }
    }
}

/// <summary>
/// One log message with its weight, source, time and optional exception. A top-level entry also
/// holds its text split into single-line child entries in MultiLines and may send an error report
/// when created; child entries do neither, and their MultiLines stays null.
/// </summary>
public class LogEntry : BaseClass
{
    public string Entry { get; private set; }
    public string Name { get; private set; }
    public LogWeight Weight { get; private set; }
    private static readonly ResourceManager rm = global::TorleLix.Properties.Resources.ResourceManager;
    /// <summary>
    /// Static cache of localized weight names keyed by the enum's int value; without a resource the
    /// enum name itself is cached. Used without locking.
    /// </summary>
    private static readonly Dictionary<int, string> weightCache = [];

    public string WeightString
    {
        get
        {
            if (!weightCache.TryGetValue((int)Weight, out var value))
            {
                value = rm.GetString(Weight.ToString()) ?? Weight.ToString();
                weightCache.Add((int)Weight, value);
            }
            return value;
        }
    }
    public LogSource Source { get; private set; }
    /// <summary>
    /// Looked up on every call, unlike WeightString.
    /// </summary>
    public string SourceString { get { return rm.GetString(Source.ToString()) ?? Source.ToString(); } }
    public Exception? Exception { get; private set; }
    public DateTime Time { get; private set; }
    public bool Sent { get; private set; }
    public bool ShowNotification { get; private set; }
    public bool SentNotification { get; set; }

    public bool IsMultiLineEntry { get; private set; }

    public LogEntry[] MultiLines { get; private set; }

    public const string OneIndent = "    ";

    public string Settings { get; private set; }

    /// <summary>
    /// Lets the constructor give split lines increasing times: the line at index i gets i extra
    /// ticks on its own creation time, which keeps the lines in order when sorted by time.
    /// </summary>
    protected void addTicksToTime(long ticksToAdd)
    {
        Time = Time.AddTicks(ticksToAdd);
    }
    public LogEntry(LogSource source, LogWeight weight, string entry, string name, Exception? ex, bool suppressReport = false, bool showNotification = false, bool multiline = false, string settings = "") : base("LogEntry")
    {
        Settings = settings;
        Name = name;
        Source = source;
        Weight = weight;
        Entry = entry;
        Exception = ex;
        Time = DateTime.Now;
        Sent = suppressReport;
        ShowNotification = showNotification;
        // IsMultiLineEntry must be set before the report check and the split below, both of which
        // skip child entries.
        IsMultiLineEntry = multiline;

        // Send the error report
        if (!IsMultiLineEntry && !Sent && GlobalSettings.Settings.SendErrorMessages == SendErrorMessage.YES
                              && (ex is not null || weight >= LogWeight.Warn))
            send("", ex is not null || weight >= LogWeight.Warn);

        // Splits on "\r\n" or "\n"; the first line is kept as is and the others get OneIndent, so
        // "a\nb" gives "a" and "    b". Children are created with report suppression and the
        // multiline flag, so they neither report nor split again. An empty text still yields one
        // empty child.
        if (!IsMultiLineEntry)
        {
            var lines = new List<LogEntry>();

            var assignName = true;
            var entryLines = Entry.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);

            foreach (var line in entryLines)
            {
                var lineEntry = new LogEntry(Source, Weight, assignName ? line : OneIndent + line, Name, Exception, true, false, true);

                lineEntry.addTicksToTime(lines.Count);

                lines.Add(lineEntry);
                assignName = false;
            }

            MultiLines = lines.ToArray();
        }
    }

    /// <summary>
    /// Lowercase hex SHA-256 of the UTF-8 text, used as the duplicate key for reports.
    /// </summary>
    private static string GetHash(string input)
     => string.Concat(SHA256.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
    /// <summary>
    /// Process-wide hashes of texts already reported; a hash is removed only when its report
    /// throws.
    /// </summary>
    private static readonly List<string> _sentErrors = [];

    /// <summary>
    /// Reports this entry once per distinct text, built from user data, exception details and entry
    /// text. The unlocked check is a quick exit and the check under the lock decides. The hash is
    /// claimed before sending, so concurrent duplicates are skipped.
    /// </summary>
    public void send(string userData, bool bug)
    {
        var textToPost = userData;
        if (Exception != null)
        {
            textToPost += Exception.getExceptionDetails();
        }
        textToPost += Entry;

        var textHashString = GetHash(textToPost);

        if (_sentErrors.Contains(textHashString))
            return;

        lock (_sentErrors)
        {
            if (_sentErrors.Contains(textHashString))
                return;
            _sentErrors.Add(textHashString);
        }

        try
        {
            TorleLixUpdater.Instance.reportError(this, [textToPost]);

            Sent = true;
        }
        catch (Exception)
        {
            // On failure the hash is released, so the same text can be reported again later; Sent
            // stays unchanged.
            lock (_sentErrors)
                _sentErrors.Remove(textHashString);
        }
    }
}

/// <summary>
/// Shortcuts over ILogger: writeLog adds optional parameters, and the others fix the weight and
/// discard the returned entry.
/// </summary>
public static class LoggerExtensionsWithOptionalParameters
{
    public static LogEntry writeLog(this ILogger logger, string entry, LogWeight weight, LogSource source, Exception? ex = null, bool suppressReporting = false)
    {
        return logger.writeLog(entry, weight, source, ex, suppressReporting);
    }

    public static void Warn(this ILogger logger, string entry, LogSource source, Exception? ex = null, bool suppressReporting = false)
    {
        logger.writeLog(entry, LogWeight.Warn, source, ex, suppressReporting);
    }

    public static void Info(this ILogger logger, string entry, LogSource source, Exception? ex = null, bool suppressReporting = false)
    {
        logger.writeLog(entry, LogWeight.Info, source, ex, suppressReporting);
    }

    public static void Error(this ILogger logger, string entry, LogSource source, Exception? ex = null, bool suppressReporting = false)
    {
        logger.writeLog(entry, LogWeight.Error, source, ex, suppressReporting);
    }

    public static void Debug(this ILogger logger, string entry, LogSource source, Exception? ex = null, bool suppressReporting = false)
    {
        logger.writeLog(entry, LogWeight.Debug, source, ex, suppressReporting);
    }
}
