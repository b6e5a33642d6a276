/*
 * An expedition target, shown by its localized name (the enum name when no resource exists); one
 * entry of the expedition type priority list.
 */
namespace TorleLix.Common;

public class ExpeditionLocalized : BaseClass
{
    public ExpeditionThing ExpeditionThing { get; private set; }

    public ExpeditionLocalized(ExpeditionThing expeditionThing) : base(nameof(ExpeditionLocalized))
    {
        this.ExpeditionThing = expeditionThing;
    }

    public override string ToString() => this.ExpeditionThing.ToLocalizedString();
}
