/*
 * The game server an account plays on. Accounts on the same address share one Server, so servers
 * compare by reference. Server timestamps are the server's wall clock in Unix seconds; TimeDiff is
 * the local clock minus the server clock, taken from the time in the server's answers, and
 * converts between the two.
 */
using System.Collections.Concurrent;

namespace TorleLix.Common;

public class Server
{
    private static readonly ConcurrentDictionary<string, Server> Servers = new();

    private Server(string url)
    {
        Url = url;
    }

    /// <summary>
    /// The shared server of an address (compared in lower case); null for an empty address.
    /// </summary>
    public static Server? FromAddress(string address)
    {
        if (string.IsNullOrWhiteSpace(address))
            return null;
        return Servers.GetOrAdd(address.Trim().ToLowerInvariant(), url => new Server(url));
    }

    public string Url { get; }

    public TimeSpan TimeDiff { get; private set; }

    /// <summary>
    /// The server's wall clock now.
    /// </summary>
    public DateTime CurrentTime => DateTime.Now.Subtract(TimeDiff);

    public Witch Witch { get; } = new();

    public void SetServerTime(long serverUnixSeconds)
    {
        TimeDiff = DateTime.Now - SFTools.TimeReturnUnix2DateUtc(serverUnixSeconds);
    }

    /// <summary>
    /// Local time of a server timestamp, moved by offsetSeconds. A timestamp of 0 or less is no
    /// time and gives the Unix epoch, the "unset" date (see IsSet).
    /// </summary>
    public DateTime GetLocalTime(long serverTimestamp, int offsetSeconds = 0)
    {
        if (serverTimestamp <= 0)
            return SFTools.TimeReturnUnix2DateUtc(0);
        return SFTools.TimeReturnUnix2DateUtc(serverTimestamp + offsetSeconds).Add(TimeDiff);
    }

    /// <summary>
    /// The most gold a character can hold: the server keeps gold as silver in a signed 32-bit
    /// counter.
    /// </summary>
    public double GetMaxGold() => int.MaxValue / 100d;

    public override string ToString() => Url;
}
