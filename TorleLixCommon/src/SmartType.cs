/*
 * The smart tavern priority: the mode tried first and the mode used when the first one's best quest
 * does not beat its stored average.
 */
namespace TorleLix.Common;

public class SmartType : BaseClass
{
    public TavernMode First { get; private set; }

    public TavernMode Alternate { get; private set; }

    public SmartType(TavernMode first, TavernMode alternate) : base(nameof(SmartType))
    {
        this.First = first;
        this.Alternate = alternate;
    }

    public override string ToString() => $"{this.First.ToLocalizedString()} / {this.Alternate.ToLocalizedString()}";
}
