/*
 * Attribute bonus of an attribute potion as a fraction of the attribute: small +10 %, medium
 * +15 %, XXL +25 %.
 */
namespace TorleLix.Common;

public static class PotionSizeExtensions
{
    public static double Effect(this PotionSize size) => size switch
    {
        PotionSize.Small => 0.10,
        PotionSize.Medium => 0.15,
        PotionSize.XXL => 0.25,
        _ => throw new ArgumentOutOfRangeException(nameof(size), size, null)
    };
}
