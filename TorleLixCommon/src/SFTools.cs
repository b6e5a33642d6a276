/*
 * Static helpers for the server's text format and raw values. A pair of extension methods turns
 * text into and out of the server's dollar-sign escape code. The list helpers split
 * slash-separated records and feed each piece to the lenient number parsers, which return a
 * default instead of throwing. The rest convert between seconds, clock strings and dates, split
 * packed numbers into 16-bit halves, hash text, and percent-encode it.
 */
using System.Globalization;
using System.Net;
using System.Numerics;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace TorleLix.Common;

public static class SFTools
{
    /// <summary>
    /// Reverses the escape code, so "a$cb$sc" becomes "a:b/c". "$d" is undone last so that a
    /// restored "$" is not read as the start of another escape. "&lt;br&gt;" turns into a newline,
    /// links are rewritten by ReFormat, and only then are all remaining tags stripped.
    /// </summary>
    public static string GetSFDecString(this string toDecrypt)
    {
        return Regex.Replace(ReFormat(toDecrypt.Replace("$b", Environment.NewLine).Replace("$c", ":")
                .Replace("$P", "%").Replace("$P", "%").Replace("$s", "/").Replace("$p", "|").Replace("$+", "&")
                .Replace("$q", "\"").Replace("$r", "#").Replace("$C", ",").Replace("$S", ";")
                .Replace("$d", "$").Replace("<br>", Environment.NewLine)), "<.*?>", string.Empty);
    }
    
    /// <summary>
    /// Rewrites "&lt;url:x.com&gt;site&lt;/url&gt;" as "site ( x.com )", so the link target
    /// survives the tag stripping that follows. The first ":" after the tag name ends the tag name,
    /// and case is ignored.
    /// </summary>
    private static string ReFormat(string str)
    {
        var pattern = @"<(?<urltagname>url.*?):(?<url>.*?)>(?<urltext>.*?)(?<url_endtag><\/.*?>)";
        var replacement= @"${urltext} ( ${url} )";
        return Regex.Replace(str, pattern, replacement, RegexOptions.IgnoreCase);
    }

    /// <summary>
    /// "$" is escaped first so that the "$" in every later escape is not escaped again. "50%"
    /// becomes "50$P". Both "\r\n" and a bare "\n" become "$b".
    /// </summary>
    public static string GetSFEncString(this string toEncrypt)
    {
	    return toEncrypt.Replace("$", "$d").Replace("\r\n", "$b").Replace("\n", "$b").Replace(":", "$c")
	                    .Replace("%", "$P").Replace("/", "$s").Replace("|", "$p").Replace("&", "$+").Replace("\"", "$q")
	                    .Replace("#", "$r").Replace(";", "$S").Replace(",", "$C");
    }

    /// <summary>
    /// Returns the SHA-1 of the UTF-8 bytes as 40 lowercase hex digits.
    /// </summary>
    public static string GetSHA1(string data)
    {
	    return string.Concat(SHA1.HashData(Encoding.UTF8.GetBytes(data)).Select(b => b.ToString("x2")));
    }

    public static List<string> MakeList(this string raw, bool skipEmptyRawDataEntries = false)
    {
	    var options = skipEmptyRawDataEntries ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None;
	    // A piece that contains ';' is replaced by the text after its first ';', so "a;b/c" gives
	    // ["b","c"], and "x;y;z" gives "y". Empty pieces are kept unless the flag is set.
	    return raw.Split('/', options).Select(s => s.Contains(';') ? s.Split(';')[1] : s).ToList();
    }
    
    public static List<int> MakeIntList(this string raw, bool skipEmptyRawDataEntries = false)
    {
	    var options = skipEmptyRawDataEntries ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None;
	    // Unparseable pieces become 0 through ConvertToInt32's default.
	    return raw.Split('/', options).Select(s => s.Contains(';') ? s.Split(';')[1] : s).Select(value => ConvertToInt32(value)).ToList();
    }
    
    public static List<long> MakeLongList(this string raw, bool skipEmptyRawDataEntries = false)
    {
	    var options = skipEmptyRawDataEntries ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None;
	    return raw.Split('/', options).Select(s => s.Contains(';') ? s.Split(';')[1] : s).Select(value => ConvertToInt64(value)).ToList();
    }

    /// <summary>
    /// Keeps the low 16 bits: "65539" gives 3. long.Parse throws on text that is not a number.
    /// </summary>
    public static int LowerBits(this string value)
    {
	    return (int)(long.Parse(value) & 0xFFFF);
    }

    /// <summary>
    /// Drops the low 16 bits: "65539" gives 1.
    /// </summary>
    public static int UpperBits(this string value)
    {
	    return (int)(long.Parse(value) >> 16);
    }
    
	/// <summary>
	/// Uses only the minutes and seconds parts, plus the hours part when asked. With 3725 seconds
	/// this gives "01:02:05", or "02:05" without hours, because whole hours and days are dropped.
	/// </summary>
	public static string sectomin(double seconds, bool hours = false)
	{
		TimeSpan timeSpan = TimeSpan.FromSeconds(seconds);
		string prefix = hours ? timeSpan.Hours.ToString("D2") + ":" : "";
		string minuten = timeSpan.Minutes.ToString("D2");
		string sekunden = timeSpan.Seconds.ToString("D2");
		return prefix + minuten + ":" + sekunden;
	}


	/// <summary>
	/// Converts special characters in the string into strings with escaped characters.
	/// </summary>
	/// <param name="str">Raw string</param>
	/// <returns>String with escaped chars</returns>
	public static string escapechars(string str)
	{			
		// hack for right umlauts
		str = str.Replace("ű", @"%u0171").Replace("Ű", @"%u0170");
		// UrlEncode turns the "%" of the pre-inserted "%u" sequences into "%25", and that is
		// undone below. The undo also leaves any "%" in the input unencoded. Spaces come out as
		// "+", which is replaced next, while a literal "+" was already encoded as "%2B".
		str = WebUtility.UrlEncode(str);
		str = str.Replace("+", @"%20");
		str = str.Replace("%25", @"%");
		return str;
	}

    /// <summary>
    /// Converts a unix timestamp to a date
    /// </summary>
    /// <param name="utime">The unix timestamp in seconds</param>
    /// <returns>The date, or the unix epoch if the value is too large</returns>
    public static DateTime TimeReturnUnix2DateUtc(long utime)
	{
		// The DateTime Kind is Unspecified. Values at or above the limit below return this epoch
		// itself, and negative values give dates before 1970.
		var timeReturn = new DateTime(1970, 1, 1, 0, 0, 0, 0);
		/*
		 * Somestimes the Server ignores our json request and hands over a C# timestamp which is kept in memory instead of the UNIX timestamp based on seconds
		 * have to check for overflow then
		 */
		if (utime < 31536000000) 
		{
			timeReturn = timeReturn.AddSeconds(utime);
		}
		return timeReturn;
	}
	
	public static int TimeReturnDateUtcToUnix(DateTime dt)
	{
		// The Kind of dt is ignored by the subtraction. Fractional seconds are cut toward zero by
		// the int cast.
		var sinceEpoch = dt - new DateTime(1970, 1, 1);
		return (int)sinceEpoch.TotalSeconds;
	}

	public static DateTime RoundUpToSeconds(this DateTime date)
	{
        // Always moves to the next whole second, even when there are no fractions: 12:00:00.4 and
        // 12:00:00.0 both become 12:00:01. The Kind is kept.
        return new DateTime(date.Ticks - date.Ticks % TimeSpan.TicksPerSecond + TimeSpan.TicksPerSecond, date.Kind);
	}

	public static bool doyNotToday(int dayOfYear)
	{
		// Compares against the local day of the year, which runs from 1 to 366.
		return (DateTime.Now.DayOfYear != dayOfYear);
	}

	/// <summary>
	/// Converts raw data from server to readable data.
	/// </summary>
	/// <param name="data">Data recived from the server.</param>
	/// <param name="defaultValue">Value which will returned if invalid data was recived.</param>
	/// <returns>Int64 value.</returns>
	public static long ConvertToInt64(string data, long defaultValue = 0, bool cutAtDecimalPoints = false)
	{
		// Cutting keeps only the text before the first '.', so "12.7" parses as 12. Without
		// cutting, "12.0" and "1e3" parse to 12 and 1000, but "12.7", overflow and null give the
		// default.
		if (cutAtDecimalPoints)
			data = data.Split('.').FirstOrDefault();
		if(long.TryParse(data, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out long returnValue))
		{
			return returnValue;
		}
		return defaultValue;
	}

	public static int ConvertToInt32(string data, int defaultValue = 0, bool cutAtDecimalPoints = false)
	{
		if (cutAtDecimalPoints)
			data = data.Split('.').FirstOrDefault();
		if(int.TryParse(data, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out int returnValue))
		{
			return returnValue;
		}
		return defaultValue;
	}
	
	public static BigInteger ConvertToBigInt(string data, BigInteger defaultValue, bool cutAtDecimalPoints = false)
	{
		if (cutAtDecimalPoints)
			data = data.Split('.').FirstOrDefault();
		// Unlike the Int32 and Int64 helpers, no leading sign is allowed, so "-5" returns the
		// default.
		if(BigInteger.TryParse(data, NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out var toReturn))
		{
			return toReturn;
		}
		return defaultValue;
	}
}
