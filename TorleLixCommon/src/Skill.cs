/*
 * One attribute of a fighter: the points bought (BaseValue) and what items and other sources add
 * on top (BonusValue).
 */
namespace TorleLix.Common;

public class Skill
{
    public long BaseValue { get; set; }

    public long BonusValue { get; set; }

    public Skill Clone() => (Skill)MemberwiseClone();

    public override bool Equals(object? obj) =>
        obj is Skill s && BaseValue == s.BaseValue && BonusValue == s.BonusValue;

    public override int GetHashCode() => HashCode.Combine(BaseValue, BonusValue);
}
