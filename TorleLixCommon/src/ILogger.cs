/*
 * What every logger offers: a text entry with weight, source, optional exception and a flag that
 * marks the entry as already reported, and a shortcut for logging an exception. Source, exception
 * and flag have defaults so that a plain "text, weight" call logs from the core without exception.
 * Entries holds the entries kept in memory.
 */
namespace TorleLix.Common;

public interface ILogger
{
    List<LogEntry> Entries { get; }

    LogEntry writeLog(string entry, LogWeight weight, LogSource source = LogSource.Core, Exception? ex = null, bool suppressReporting = false);

    LogEntry writeLog(Exception ex);
}
