/*
 * Base of every tasker: holds the account it works for and gives short access to that account's
 * settings and log. Each concrete tasker names the log source its entries are filed under, and
 * the LogX helpers write one entry with that source.
 */
using System.Resources;

namespace TorleLix.Common;

public abstract class Tasker
{
    /// <summary>
    /// Shared lookup of the localized strings, for texts whose key is computed (enum names).
    /// </summary>
    protected static ResourceManager rm => TorleLix.Properties.Resources.ResourceManager;

    protected Tasker(Account a)
    {
        RefAccount = a;
    }

    public Account RefAccount { get; }

    /// <summary>
    /// The account's own settings object, so changes made through it are stored for the account.
    /// </summary>
    public Settings Settings => RefAccount.Settings;

    public Log Log => RefAccount.Log;

    protected abstract LogSource LogSource { get; }

    protected void LogDebug(string message) => Log.writeLog(message, LogWeight.Debug, LogSource);

    protected void LogInfo(string message) => Log.writeLog(message, LogWeight.Info, LogSource);

    protected void LogWarn(string message) => Log.writeLog(message, LogWeight.Warn, LogSource);

    protected void LogError(string message) => Log.writeLog(message, LogWeight.Error, LogSource);
}
