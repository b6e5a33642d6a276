/*
 * Base for parsed server responses; it holds the account, command and raw text, and provides
 * helpers that split raw slash-separated data.
 */
using System.Diagnostics;
using TorleLix.Common;

namespace TorleLix.Common;

[DebuggerDisplay("{this.GetType().Name}: {RawResponse}")]
public class BaseResponse
{
    public BaseResponse(Account acc, ICommand cmd, string raw = "")
    {
        Account = acc;
        Command = cmd;
        RawResponse = raw;
    }

    public Account Account { get; set; }
    public ICommand Command { get; set; }
    private string RawResponse { get; set; }

    internal static List<string> MakeList(string rawData, bool skipEmptyRawDataEntries = false)
    {
        var options = skipEmptyRawDataEntries
            ? StringSplitOptions.RemoveEmptyEntries
            : StringSplitOptions.None;

        // Splits on '/' and keeps only the part after the first ';' in each entry, so "a;b;c/d"
        // gives ["b", "d"]. With skipEmptyRawDataEntries, empty entries such as the one after a
        // trailing '/' are dropped.
        return rawData.Split('/', options)
            .Select(s => s.Contains(';') ? s.Split(';')[1] : s).ToList();
    }

    /// <summary>
    /// Keeps the low 16 bits of the parsed number, so "65537" gives 1. Non-numeric text makes
    /// Convert.ToInt64 throw.
    /// </summary>
    internal static int LowerBits(string value) => (int)(Convert.ToInt64(value) & 0xffff);
}
