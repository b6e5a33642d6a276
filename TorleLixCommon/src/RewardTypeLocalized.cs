/*
 * One entry of the expedition reward priority list, shown by its localized name (the enum name when
 * no resource exists).
 */
namespace TorleLix.Common;

public class RewardTypeLocalized : BaseClass
{
    public RewardType RewardType { get; private set; }

    public RewardTypeLocalized(RewardType rewardType) : base(nameof(RewardTypeLocalized))
    {
        this.RewardType = rewardType;
    }

    public override string ToString() => this.RewardType.ToLocalizedString();
}
