/*
 * Sets project-wide global usings and provides small helpers that other code calls as extension
 * methods: a reward-code lookup, typed reads from System.Text.Json nodes with fallbacks, enum
 * localization through one shared resource manager, exception and number formatting, and a
 * time-window test that can wrap past midnight. EnumMap keeps one value per enum member in an
 * array that follows the Enum.GetValues order. FightConstants, FightRound and FightSimException
 * supply a fixed numeric table, a per-round factor, a round record and an error type for fight
 * simulation. The only state shared across calls is held in read-only statics.
 */
global using System;
global using System.Linq;
global using System.Net.Http;
global using System.Runtime.CompilerServices;
global using System.Security.Cryptography;
global using System.Text;
global using System.Text.Json;
global using System.Text.Json.Nodes;
global using TorleLix.Common;

using System.Net.Http.Headers;
using System.Runtime.Serialization;

using System.Collections;
using System.Collections.Generic;
using System.Threading.Channels;
using System.Resources;

namespace TorleLix.Common;
public static class RewardTypeExtensions
{
    /// <summary>
    /// Several codes map to one kind: 11 to 15 give Fruit, 20 to 22 give Gem, and 34, 35 and 37
    /// give Equipment. Any unlisted code, including 0 and negatives, yields RewardType.Unknown.
    /// </summary>
    public static RewardType ParseReward(long val) => val switch
    {
        1 => RewardType.HellevatorPoints,
        2 => RewardType.HellevatorCards,
        3 => RewardType.Mushrooms,
        4 => RewardType.Gold,
        5 => RewardType.LuckyCoins,
        6 => RewardType.Wood,
        7 => RewardType.Stone,
        8 => RewardType.Arcane,
        9 => RewardType.Metal,
        10 => RewardType.Souls,
        15 or 11 or 12 or 13 or 14 => RewardType.Fruit,
        16 => RewardType.LegendaryGem,
        17 => RewardType.GoldFidget,
        18 => RewardType.SilverFidget,
        19 => RewardType.BronzeFidget,
        20 or 21 or 22 => RewardType.Gem,
        23 => RewardType.FruitBasket,
        24 => RewardType.XP,
        25 => RewardType.Egg,
        26 => RewardType.QuicksandGlass,
        27 => RewardType.Honor,
        28 => RewardType.Beer,
        29 => RewardType.Frame,
        30 => RewardType.MountCow,
        31 => RewardType.MountHorse,
        32 => RewardType.MountRaptor,
        33 => RewardType.MountDragon,
        34 => RewardType.Equipment,
        35 => RewardType.Equipment,
        36 => RewardType.EpicEquipment,
        37 => RewardType.Equipment,
        _ => RewardType.Unknown,
    };
}
public static class Extensions
{
    /// <summary>
    /// Every ToLocalizedString overload uses this lookup, with enum member names as resource keys
    /// resolved for the current UI culture.
    /// </summary>
    private static readonly System.Resources.ResourceManager rm = TorleLix.Properties.Resources.ResourceManager;
    /// <summary>
    /// Returns true for anything double.TryParse accepts in the current culture, so "-3.5" and
    /// "1e3" count as well as plain digits.
    /// </summary>
    public static bool IsDigit(this string text)
    {
        return double.TryParse(text, out _);
    }

    /// <summary>
    /// Get the value of a Json Node with the given default
    /// </summary>
    /// <typeparam name="T">The return type</typeparam>
    /// <param name="node">The json node</param>
    /// <param name="name">The name of the property that should get returned</param>
    /// <param name="missingDefault">The default value is something is missing. (Only for non JsonNode return types)</param>
    /// <returns>The value</returns>
    /// <exception cref="NotImplementedException"></exception>
    public static T Get<T>(this JsonNode node, string name, T missingDefault = default)
    {
        // A missing property gives null here, and every branch below turns that null into its
        // fallback.
        var property = node[name];

        // Ints are read as double and converted with Convert.ChangeType, which rounds to the
        // nearest even integer, so 2.5 becomes 2 and 3.7 becomes 4. A number outside the int range
        // throws OverflowException instead of falling back.
        if (typeof(T) == typeof(int))
            return property != null && property.AsValue().TryGetValue<double>(out var val)
                ? (T)Convert.ChangeType(val, typeof(T))
                : missingDefault;

        // A number that does not fit the requested type, such as 1.5 for long, returns
        // missingDefault.
        if (typeof(T) == typeof(long) || typeof(T) == typeof(double))
            return property != null && property.AsValue().TryGetValue<T>(out var val) ? val : missingDefault;

        // Strings ignore missingDefault and fall back to an empty string.
        if (typeof(T) == typeof(string))
        {
            return property != null && property.AsValue().TryGetValue<T>(out var val) ? val : (T)(object)"";
        }

        // A null, object or scalar value yields a new empty JsonArray, not missingDefault, so
        // callers can iterate the result without a null check.
        if (typeof(T) == typeof(JsonArray))
        {
            if (property != null && property.GetValueKind() == JsonValueKind.Array)
                return (T)(object)property.AsArray();
            return (T)(object)new JsonArray();
        }

        // Enums are matched by the string stored in JSON, such as "Gold" for RewardType.Gold, and
        // the match is case-sensitive. A name that matches no member returns missingDefault.
        if (typeof(T).IsEnum)
        {
            var memberName = property is { } && property.AsValue().TryGetValue(out string val) ? val : "";

            return Enum.TryParse(typeof(T), memberName, out var member) ? (T)member : missingDefault;
        }
        // Any other T, such as bool or float, throws.
        throw new NotImplementedException();
    }

    /// <summary>
    /// Returns all flags of the given enum which are set. 
    /// </summary>
    public static IEnumerable<Enum> GetFlags(this Enum input)
    {
        // Every declared member is tested. A member with value zero is always yielded, because
        // HasFlag of zero is true for any input.
        foreach (Enum flag in Enum.GetValues(input.GetType()))
        {
            if (input.HasFlag(flag))
                yield return flag;
        }
    }

    /// <summary>
    /// The Unix epoch marks an unset time. DateTime equality compares ticks only, so Kind does not
    /// affect the result.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsSet(this DateTime dt) => dt != new DateTime(1970, 1, 1);

    /// <summary>
    /// Checks if TimeSpan is between Timespan start and end. If start is after end, then it checks between start and midnight and between midnight and end.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool isTimeBetween(this TimeSpan check, TimeSpan start, TimeSpan end, bool TrueIfEqual = false)
    {
        // In the plain case both ends are inclusive, so 08:00–17:00 contains 08:00 and 17:00.
        if (start < end)
            return start <= check && check <= end;

        // Equal bounds return TrueIfEqual whatever check is. Otherwise the window wraps midnight
        // and is true when check <= end or check >= start. For example, start 22:00 and end 02:00
        // give true for 23:30 and 01:00, and false for 12:00.
        return start == end ? TrueIfEqual : !(end < check) || !(check < start);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string ToString<T>(this IEnumerable<T> enumeration, char separator)
    {
        // A null sequence gives an empty string. Otherwise items are joined with the separator, so
        // [1,2,3] with ',' gives "1,2,3".
        if (enumeration == null)
            return "";
        return string.Join(separator, enumeration);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string ToLocalizedString(this Enum value)
    {
        // Falls back to the member name when no resource exists for it.
        return rm.GetString(value.ToString()) ?? value.ToString();
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string ToLocalizedString(this GuildRaidType rt)
    {
        // "_III" is removed before "_II" because "_III" contains "_II"; in the other order "X_III"
        // would become "XI". A member named Foo_III looks up the key "RaidFoo" and then gets "
        // (III)" appended.
        string ret =  rm.GetString("Raid" + rt.ToString().Replace("_III", "").Replace("_II", ""));
        // "_III" is tested first for the same reason, since every name containing "_III" also
        // contains "_II".
        if (rt.ToString().Contains("_III"))
            ret += " (III)";
        else if (rt.ToString().Contains("_II"))
            ret += " (II)";
        return ret;
    }
    /// <summary>
    /// This exact-type overload is chosen over the Enum one for LogWeight values, and it uses the
    /// same lookup and fallback.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string ToLocalizedString(this LogWeight l)
    {
        return rm.GetString(l.ToString()) ?? l.ToString();
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string ToLocalizedString(this LogSource l)
    {
        return rm.GetString(l.ToString()) ?? l.ToString();
    }
    /// <summary>
    /// Swaps the two entries instead of shifting the items between them. For example, [a,b,c,d]
    /// with 0 and 2 becomes [c,b,a,d], and equal indices leave the list unchanged.
    /// </summary>
    public static void Move(this IList list, int oldIndex, int newIndex)
        => (list[oldIndex], list[newIndex]) = (list[newIndex], list[oldIndex]);
    public static string getExceptionDetails(this Exception exception)
    {
        if (exception == null)
        {
            return "";
        }

        // One builder collects the whole inner-exception chain, starting at indent level 0.
        StringBuilder message = new StringBuilder();
        WriteExceptionDetails(exception, message, 0);
        return message.ToString();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static void WriteExceptionDetails(Exception? exception, StringBuilder builderToFill, int level)
    {
        // Level counts spaces, and each inner exception adds 5, so the indentation shows how deep
        // the nesting is.
        var indent = new string(' ', level);

        void append(string name, string value)
        {
            // Only null values are skipped. The ?? "" below make HelpLink, Source and StackTrace
            // print even when absent, as empty fields.
            if (value != null)
            {
                builderToFill.AppendFormat("{0}{1}: {2}{3}", indent, name, value, Environment.NewLine);
            }
        }

        if (level > 0)
        {
            builderToFill.AppendLine(indent + "=== INNER EXCEPTION ===");
        }

        append("Message", exception.Message);
        append("HResult", exception.HResult.ToString());
        append("HelpLink", exception.HelpLink ?? "");
        append("Source", exception.Source ?? "");
        append("StackTrace", exception.StackTrace ?? "");

        // Each Data entry prints as a "key = value" line, indented one extra space.
        foreach (DictionaryEntry e in exception.Data)
        {
            builderToFill.AppendFormat("{0} {1} = {2}{3}", indent, e.Key, e.Value, Environment.NewLine);
        }

        // Recursion follows InnerException to the end of the chain, with each level indented five
        // more spaces.
        if (exception.InnerException != null)
            WriteExceptionDetails(exception.InnerException, builderToFill, level + 5);
    }

    /// <summary>
    /// The format adds group separators and at most two decimals, using the current culture. Under
    /// en-US, 1234567.891 gives "1,234,567.89" and 0 gives "0"; integer values never show decimals.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string Pretty(this int i) => $"{i:#,##0.##}";

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string Pretty(this double d) => $"{d:#,##0.##}";

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string Pretty(this long l) => $"{l:#,##0.##}";

    /// <summary>
    /// Adds a descending switch to the secondary sort. The null comparer means
    /// Comparer&lt;TKey&gt;.Default is used, and the existing ordering stays the primary key.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IOrderedEnumerable<TSource> ThenBy<TSource, TKey>(this IOrderedEnumerable<TSource> source,
                                                                    Func<TSource, TKey> keySelector, bool descending = false)
        => source.CreateOrderedEnumerable(keySelector, null, descending);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsEmpty<T>(this IList<T> list) => list.Count == 0;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsEmpty<T>(this T[] array) => array.Length == 0;
}

public sealed class EnumMap<TEnum, TValue> where TEnum : Enum
{
    /// <summary>
    /// Built once per enum type, in Enum.GetValues order (ascending by underlying value). Slot i of
    /// Values belongs to KEYS[i].
    /// </summary>
    private static readonly TEnum[] KEYS = (TEnum[])Enum.GetValues(typeof(TEnum));

    /// <summary>
    /// Each slot starts as default(TValue). Writing to this array directly reaches the same slots
    /// the indexer uses.
    /// </summary>
    public TValue[] Values { get; } = new TValue[KEYS.Length];

    public EnumMap()
    {
    }

    public TValue this[TEnum key]
    {
        // The key's position is found by a linear scan over KEYS on every access, so the cost
        // grows with the number of enum members.
        get => this.Values[KEYS.Index().FirstOrDefault(x => Equals(x.Item, key)).Index];
        set => this.Values[KEYS.Index().FirstOrDefault(x => Equals(x.Item, key)).Index] = value;
    }

    public int Length => this.Values.Length;

    /// <summary>
    /// This pattern-based enumerator lets foreach yield (key, value) pairs in KEYS order. The class
    /// does not implement IEnumerable, so LINQ cannot consume it directly.
    /// </summary>
    public IEnumerator<(TEnum, TValue)> GetEnumerator()
    {
        for (int i = 0; i < this.Values.Length; i++)
        {
            yield return (KEYS[i], this.Values[i]);
        }
    }
}

public static class FightConstants
{
    /// <summary>
    /// Fixed 6×6×6 table indexed [a,b,c], with each index from 0 to 5. The field is read-only, but
    /// its elements can still be assigned.
    /// </summary>
    public static readonly double[,,] standardDeviation =
    {
        {
            { 12.2747, 17.2472, 38.4442, 140.3601, 115.3961, 180.2665},
            { 13.3407, 29.7028, 65.8198, 170.765, 99.7068, 200.2373 },
            { 14.8304, 25.8137, 40.944, 176.7348, 66.4383, 249.9222 },
            { 19.4376, 28.0061, 49.4941, 122.7481, 88.6695, 139.9871 },
            { 33.1485, 56.0752, 92.3894, 239.1269, 169.5259, 333.1786 },
            { 30.7363, 64.3011, 96.8654, 217.1231, 142.3424, 317.7195 }
        },
        {
            { 12.2241, 11.307, 28.704, 91.0588, 66.3373, 90.5472 },
            { 12.8466, 15.6437, 80.6753, 318.2368, 218.2381, 1384.8608 },
            { 12.7471, 13.6172, 25.7889, 111.8622, 70.3506, 203.2721 },
            { 13.8191, 33.5559, 61.393, 480.3327, 201.3947, 690.2576 },
            { 13.6804, 16.4686, 34.6388, 155.3619, 105.5577, 302.6121 },
            { 14.5599, 32.8803, 63.8335, 276.1291, 173.4971, 682.1061 }
        },
        {
            { 15.9698, 24.779, 64.8394, 259.3632, 135.9173, 335.0033 },
            { 17.0889, 42.5268, 145.3378, 330.8426, 220.771, 524.0305 },
            { 18.7886, 26.8558, 50.1763, 261.1741, 116.8952, 351.4714 },
            { 21.4313, 32.7623, 83.8631, 324.3117, 172.6171, 634.3703 },
            { 25.5847, 69.5401, 185.0354, 398.2788, 268.154, 1277.0529 },
            { 21.9945, 39.7972, 122.2215, 253.8723, 195.7123, 682.181 }
        },
        {
            { 20.7329, 27.7268, 56.6659, 168.8176, 138.6956, 280.1275 },
            { 26.0517, 38.8815, 86.6289, 317.6665, 194.2017, 609.9535 },
            { 31.2688, 63.8374, 145.7024, 421.3478, 273.3762, 456.5012 },
            { 20.0859, 26.2461, 60.8212, 151.4712, 170.2679, 305.1565 },
            { 24.6055, 59.8372, 143.2842, 359.2754, 258.8985, 818.9979 },
            { 16.1127, 30.4771, 66.6355, 200.6571, 140.6861, 389.3003 }
        },
        {
            { 28.9575, 30.7735, 69.5297, 170.5509, 138.1563, 263.5949 },
            { 40.0545, 61.2368, 128.5955, 314.7071, 225.1339, 409.5595 },
            { 31.3583, 88.6937, 31.6228, 585.4392, 295.1623, 913.9263 },
            { 25.8944, 50.3381, 97.5602, 298.7414, 181.5734, 451.2945 },
            { 30.0336, 68.4877, 149.118, 420.1464, 231.5854, 619.132 },
            { 27.8843, 57.7103, 106.1859, 291.5177, 177.7347, 756.0958 }
        },
        {
            { 36.0083, 64.4239, 137.4855, 292.3002, 168.2553, 379.0821 },
            { 45.2655, 109.3751, 241.6968, 497.415, 347.8764, 691.7033 },
            { 34.6448, 93.6008, 201.4943, 390.5686, 430.099, 582.758 },
            { 39.8599, 88.8879, 189.9672, 470.0895, 206.4447, 954.31 },
            { 44.832, 153.7218, 286.1071, 698.7507, 456.4355, 1320.5112 },
            { 39.7375, 127.5404, 187.3344, 762.9257, 312.5749, 1513.241 }
        }
    };

    public static double GetRoundDamageFactor(int round)
    {
        // After the increment the formula equals 0.2·round·(round+4) for the caller's round: round
        // 0 gives 0, round 1 gives 1.0, round 2 gives 2.4, and round 3 gives 4.2.
        round++;
        return 0.2d * (round - 1) * (round + 3);
    }
}

public class FightRound : BaseClass
{
    /// <summary>
    /// Each side keeps its life before and after the round, so the damage taken in the round is
    /// start minus new.
    /// </summary>
    public long YourStartLife { get; set; }
    public long YourNewLife { get; set; }
    public IFighter Foe { get; set; }

    public long FoeStartLife { get; set; }
    public long FoeNewLife { get; set; }
    public IFighter You { get; set; }

    public DamageType FoeDamage { get; set; }
    public DamageType YourDamage { get; set; }

    /// <summary>
    /// Leaves You and Foe null and all life values at zero.
    /// </summary>
    public FightRound() : base("FightRound")
    { }
    /// <summary>
    /// Parameters group you before foe, but foeDamage comes before yourDamage, so positional
    /// callers must follow this order.
    /// </summary>
    public FightRound(IFighter you, long yourStartLife, long yourNewLife, IFighter foe, long foeStartLife,
                      long foeNewLife, DamageType foeDamage, DamageType yourDamage) : base("FightRound")
    {
        this.You = you;
        this.YourStartLife = yourStartLife;
        this.YourNewLife = yourNewLife;
        this.Foe = foe;
        this.FoeStartLife = foeStartLife;
        this.FoeNewLife = foeNewLife;
        this.FoeDamage = foeDamage;
        this.YourDamage = yourDamage;
    }
}

public class FightSimException : Exception
{
    public FightSimException()
    {
    }

    public FightSimException(string message) : base(message)
    {
    }

    public FightSimException(string message, Exception innerException) : base(message, innerException)
    {
    }

    /// <summary>
    /// Rebuilds the exception from serialized data by delegating to the Exception base.
    /// </summary>
    protected FightSimException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
}
