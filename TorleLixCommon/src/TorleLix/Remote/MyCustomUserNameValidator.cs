/*
 * Checks the user name and password of remote requests against the remote user and password of
 * the global settings, and keeps a table of failed logins since startup, one entry per user@ip.
 */
using System.Net;
using System.Security.Cryptography;
using System.Text;
using TorleLix.Common;
using TorleLix.Remote.Data;

namespace TorleLix.Remote;

public static class MyCustomUserNameValidator
{
    /// <summary>
    /// Keyed "user@ip". The service handles one request at a time, so this table is only read and
    /// changed on the thread of the request being handled.
    /// </summary>
    public static Dictionary<string, RemoteLoginError> LoginErrors { get; } = [];

    /// <summary>
    /// True when the pair matches the configured remote user; otherwise the try is counted in
    /// LoginErrors and false is returned.
    /// </summary>
    internal static bool Validate(string user, string password, IPEndPoint client)
    {
        var settings = GlobalSettings.Settings;
        bool userOk = Matches(user, settings.RemoteUser);
        bool passwordOk = Matches(password, settings.RemotePassword);
        if (userOk && passwordOk)
            return true;

        string ip = client.Address.ToString();
        string key = $"{user}@{ip}";
        if (!LoginErrors.TryGetValue(key, out var error))
        {
            error = new RemoteLoginError { User = user, IP = ip };
            LoginErrors.Add(key, error);
        }
        error.Port = client.Port.ToString();
        error.TryCount++;
        error.LastTry = DateTime.Now;

        Log.GeneralLog.writeLog($"remote login failed for {key} (try {error.TryCount})", LogWeight.Warn, LogSource.Core);
        return false;
    }

    /// <summary>
    /// Compares in time independent of where the texts differ, so that a caller can't guess the
    /// secret character by character.
    /// </summary>
    private static bool Matches(string given, string expected)
        => CryptographicOperations.FixedTimeEquals(Encoding.UTF8.GetBytes(given), Encoding.UTF8.GetBytes(expected ?? string.Empty));
}
