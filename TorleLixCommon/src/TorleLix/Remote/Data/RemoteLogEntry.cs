/*
 * Carries one log entry for remote reads, copied field by field from a LogEntry by the second
 * constructor.
 */
using TorleLix.Common;

namespace TorleLix.Remote.Data;

[RemoteAccess(HttpMethod.OPTIONS | HttpMethod.GET)]
public class RemoteLogEntry : RemoteBaseClass
{
    [DataMember]
    public string Entry { get; set; }

    [DataMember(false)]
    public LogWeight Weight { get; private set; }
    
    [DataMember(false)]
    public LogSource Source { get; private set; }
    
    [DataMember]
    public DateTime Time { get; set; }

    public RemoteLogEntry() : base(nameof(RemoteLogEntry))
    {
    }

    public RemoteLogEntry(LogEntry entry) : base(nameof(RemoteLogEntry))
    {
        Entry = entry.Entry;
        // Weight and Source have private setters, so only this constructor sets them.
        Weight = entry.Weight;
        Source = entry.Source;
        Time = entry.Time;
    }
}
