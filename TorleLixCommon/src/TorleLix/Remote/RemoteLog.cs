/*
 * The remote view of a log: a GET answers its entries as RemoteLogEntry, newest first, at most
 * ?count=N of them when the query gives a count.
 */
using System.Collections.Specialized;
using TorleLix.Common;
using TorleLix.Remote.Data;

namespace TorleLix.Remote;

[RemoteAccess(HttpMethod.OPTIONS | HttpMethod.GET)]
public class RemoteLog : RemoteBaseClass
{
    private readonly ILogger _log;

    public RemoteLog(ILogger log) : base(nameof(RemoteLog))
    {
        _log = log;
    }

    protected override object HttpGetInternal(NameValueCollection query)
    {
        int count = int.MaxValue;
        string? countText = query["count"];
        if (countText != null && (!int.TryParse(countText, out count) || count < 0))
            throw new ArgumentException($"count must be a whole number of at least 0, not '{countText}'");

        // The log adds entries under a lock on its list, so the copy is taken under the same lock.
        List<LogEntry> entries = _log.Entries;
        lock (entries)
        {
            var result = new List<RemoteLogEntry>(Math.Min(count, entries.Count));
            for (int i = entries.Count - 1; i >= 0 && result.Count < count; i--)
                result.Add(new RemoteLogEntry(entries[i]));
            return result;
        }
    }
}
