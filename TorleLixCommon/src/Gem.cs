using TorleLix.Properties;

namespace TorleLix.Common;

/// <summary>
/// Gem items, built either directly or from an item data array. The gem's stat type is derived from
/// its identifier.
/// </summary>
public class Gem : Item
{
    public GemType GemType { get; private set; }
    public int GemIdentifier { get; private set; }
    public int Value { get; private set; }
    private static readonly System.Resources.ResourceManager rm = Resources.ResourceManager;

    public Gem(GemType type, int id, int value)
    {
        GemType = type;
        GemIdentifier = id;
        Value = value;
    }

    /// <summary>
    /// Reads the identifier from index 3 and the value from index 16, then builds an Identifier
    /// string from the gem identifier.
    /// </summary>
    public Gem(long[] data) : base(data)
    {
        GemIdentifier = (int)data[3];
        GemType = IDtoGemType(GemIdentifier);
        Value = (int)data[16];
        Identifier = $"itm15-{GemIdentifier}-1";
    }

    /// <summary>
    /// Uses ThisHasGem when Identifier is null and ThisisGem otherwise. The two formats take their
    /// arguments in opposite order.
    /// </summary>
    public override string ToString() => Identifier == null ? string.Format(Resources.ThisHasGem, rm.GetString(GemType.ToString()), Value) : string.Format(Resources.ThisisGem, Value, rm.GetString(GemType.ToString()));

    /// <summary>
    /// GemIdentifier is ignored, so ids 10 and 20 with equal value count as equal gems. GetHashCode
    /// uses the same two fields.
    /// </summary>
    public override bool Equals(object? obj) => obj is Gem gem && GemType == gem.GemType && Value == gem.Value;

    public override int GetHashCode() => (527 + GemType.GetHashCode()) * 31 + Value.GetHashCode();

    /// <summary>
    /// The last digit picks the stat across the 10s, 20s and 30s. For example, 23 maps to
    /// Constitution. Any other id gives None.
    /// </summary>
    public static GemType IDtoGemType(int identifier) => identifier switch
    {
        10 or 20 or 30 => GemType.Strength,
        11 or 21 or 31 => GemType.Dexterity,
        12 or 22 or 32 => GemType.Intelligence,
        13 or 23 or 33 => GemType.Constitution,
        14 or 24 or 34 => GemType.Luck,
        15 or 25 or 35 => GemType.All,
        16 or 26 or 36 => GemType.Legendary,
        _ => GemType.None
    };
}
