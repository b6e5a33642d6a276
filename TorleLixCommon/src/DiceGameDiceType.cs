/*
 * Wraps a dice type with a display name taken from localized resources and title-cased under the
 * current culture. The enum name is used when the resource is null.
 */
namespace TorleLix.Common;

using TorleLix.Properties;
using System.Globalization;

public class DiceGameDiceType : BaseClass
{
    public DiceType DiceType { get; private set; }

    public string Name { get; private set; }

    public override string ToString() => this.Name;

    /// <summary>
    /// Enum.Parse matches names case-sensitively and throws on unknown text.
    /// </summary>
    public DiceGameDiceType(string value) : this(Enum.Parse<DiceType>(value))
    { }

    public DiceGameDiceType(DiceType diceType) : base(nameof(DiceGameDiceType))
    {
        this.DiceType = diceType;

        // A dice type with no arm here makes the switch throw before the null fallback below is
        // reached.
        this.Name = this.DiceType switch
        {
            DiceType.RollAgain => Resources.Dice_RollAgain,
            DiceType.Gold => Resources.Gold,
            DiceType.Stone => Resources.FortressStone,
            DiceType.Wood => Resources.FortressWood,
            DiceType.Souls => Resources.UnderworldSouls,
            DiceType.Splinter => Resources.BlacksmithSplinters,
            DiceType.Hourglass => Resources.QuickSandGlass,
            DiceType.FiveHourglass => "Five Hourglasses",
        };
        if (this.Name == null)
        {
            this.Name = this.DiceType.ToString();
        }
        else
        {
            // Lowercasing first lets ToTitleCase recapitalize all-caps text, e.g. FORTRESS STONE
            // becomes Fortress Stone.
            this.Name = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(this.Name.ToLower());
        }
    }
}
