/*
 * Checks the SFTools string helpers, one behaviour per test: escaping for the server, decoding
 * display text, splitting slash lists, lenient number parsing, packed 16-bit halves, percent
 * encoding and Unix-time conversion.
 */
using TorleLix.Common;
using Xunit;

namespace TorleLix.Tests;

public class SFToolsTests
{
    [Fact]
    public void EscapeCodeRoundTripsServerSpecialCharacters()
    {
        const string text = "50% a:b/c|d&e\"f#g;h,i $x";
        var encoded = text.GetSFEncString();
        // The encoded text must hold none of these separators, and decoding must give the input
        // back exactly.
        Assert.DoesNotContain(':', encoded);
        Assert.DoesNotContain('/', encoded);
        Assert.DoesNotContain('&', encoded);
        Assert.Equal(text, encoded.GetSFDecString());
    }

    [Fact]
    public void DecodeTurnsLinksIntoTextAndStripsTags()
    {
        Assert.Equal("site ( x.com ) bold", "<url:x.com>site</url> <b>bold</b>".GetSFDecString());
    }

    [Fact]
    public void ListHelpersSplitOnSlashAndTakeTheValueAfterSemicolon()
    {
        Assert.Equal(["b", "c", ""], "a;b/c/".MakeList());
        Assert.Equal(["b", "c"], "a;b/c/".MakeList(skipEmptyRawDataEntries: true));
        // "x" is no number and becomes 0, and "2;3" keeps only the part after the semicolon, 3.
        Assert.Equal([1, 0, 3], "1/x/2;3".MakeIntList());
        Assert.Equal([5_000_000_000L, -2], "5000000000/-2".MakeLongList());
    }

    [Fact]
    public void LenientParsersFallBackToTheDefault()
    {
        Assert.Equal(12, SFTools.ConvertToInt64("12.0"));
        // "12.7" is no whole number, so the given default 7 comes back unless cutAtDecimalPoints
        // drops the fraction.
        Assert.Equal(7, SFTools.ConvertToInt64("12.7", 7));
        Assert.Equal(12, SFTools.ConvertToInt32("12.7", 7, cutAtDecimalPoints: true));
        // 3000000000 is above Int32.MaxValue, 2147483647, so the default is returned.
        Assert.Equal(-1, SFTools.ConvertToInt32("3000000000", -1));
        Assert.Equal(9, SFTools.ConvertToBigInt("-5", 9));
    }

    [Fact]
    public void PackedNumbersSplitIntoSixteenBitHalves()
    {
        // 65539 is 65536 + 3, so the low 16 bits hold 3 and the high 16 bits hold 1.
        Assert.Equal(3, SFTools.LowerBits("65539"));
        Assert.Equal(1, SFTools.UpperBits("65539"));
    }

    [Fact]
    public void EscapecharsPercentEncodesButKeepsUmlautHack()
    {
        Assert.Equal("a%20b%2Bc%u0171", SFTools.escapechars("a b+cű"));
    }

    [Fact]
    public void UnixTimeConversionsIgnoreOversizedTimestamps()
    {
        var date = new DateTime(2024, 1, 2, 3, 4, 5);
        Assert.Equal(date, SFTools.TimeReturnUnix2DateUtc(SFTools.TimeReturnDateUtcToUnix(date)));
        Assert.Equal(new DateTime(1970, 1, 1), SFTools.TimeReturnUnix2DateUtc(31536000000));
        // 3725 seconds are 1 hour, 2 minutes and 5 seconds.
        Assert.Equal("01:02:05", SFTools.sectomin(3725, hours: true));
    }
}
