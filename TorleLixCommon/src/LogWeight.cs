/*
 * Weight of a log entry, from the finest tracing to heavy errors. The order matters: Log keeps only
 * entries at or above its minimum weight, and entries from Warn upwards carry settings and are
 * reported. Member names double as resource keys for the localized weight text.
 */
namespace TorleLix.Common;

public enum LogWeight
{
    UnderTrace,
    Trace,
    Debug,
    Info,
    Warn,
    Error,
    HeavyError
}
