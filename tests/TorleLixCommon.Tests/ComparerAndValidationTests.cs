using TorleLix.Common;
using Xunit;

namespace TorleLix.Tests;

public class ComparerAndValidationTests
{
    [Fact]
    public void ArrayComparerMakesArraysUsableAsKeys()
    {
        var counts = new Dictionary<int[], int>(new ArrayComparer<int>()) { [[1, 2]] = 1 };
        Assert.True(counts.ContainsKey([1, 2]));
        Assert.False(counts.ContainsKey([2, 1]));
        Assert.False(new ArrayComparer<int>().Equals([1], null!));
    }

    [Fact]
    public void DictionaryEqualsIgnoresOrderAndHashAgrees()
    {
        var a = new Dictionary<string, int> { ["x"] = 1, ["y"] = 2 };
        var b = new Dictionary<string, int> { ["y"] = 2, ["x"] = 1 };
        Assert.True(DictionaryUtils.DictionaryEquals(a, b));
        b["y"] = 3;
        Assert.False(DictionaryUtils.DictionaryEquals(a, b));

        HashCode ha = new(), hb = new();
        DictionaryUtils.AddDictionaryToHash(a, ref ha);
        DictionaryUtils.AddDictionaryToHash(new Dictionary<string, int> { ["y"] = 2, ["x"] = 1 }, ref hb);
        Assert.Equal(ha.ToHashCode(), hb.ToHashCode());
    }

    [Fact]
    public void ValidatorsAcceptOnlyTheirFormat()
    {
        var boolean = new BooleanValidationAttribute(true);
        Assert.Equal("1", boolean.DefaultValue);
        Assert.True(boolean.Validate("0"));
        Assert.False(boolean.Validate("true"));

        Assert.True(new DateTimeValidationAttribute().Validate(DateTime.Today.ToString()));
        Assert.False(new DateTimeValidationAttribute().Validate("not a date"));

        Assert.True(new IpValidationAttribute().Validate("10.1.2.3"));
        Assert.False(new IpValidationAttribute().Validate("host"));
        Assert.True(new IpValidationAttribute(true).Validate("127.0.0.1"));
        Assert.False(new IpValidationAttribute(true).Validate("203.0.113.9"));
    }
}
