/*
 * Reads the fortress unit price overview and stores upgrade costs for the soldier, magician and
 * archer units. The raw text is split by MakeList, and each unit takes three consecutive values
 * starting at offsets 0, 3 and 6. Each unit's UpgradeCosts dictionary is replaced, not merged.
 */
using System.Collections.Generic;
using System.Linq;
using TorleLix.Extensions;

namespace TorleLix.Common;

/// <summary>
/// extends BaseResponse to handle the unit upgrade price overview
/// </summary>
public class FortressUnitUpgradePriceResponse : BaseResponse
{
    public FortressUnitUpgradePriceResponse(Account acc, string raw, ICommand cmd) : base(acc, cmd, raw)
    {
        var data = MakeList(raw);
        {
            var unit = Account.Fortress.Units[FortressUnitType.Soldier];
            var slice = data.Slice(0, data.Count);
            unit.UpgradeCosts = GetPriceValues(slice);
        }

        {
            var unit = Account.Fortress.Units[FortressUnitType.Magicians];
            // The slice runs from index 3 to the end, but GetPriceValues reads only its first
            // three entries, so magicians get entries 3 to 5.
            var slice = data.Slice(3, data.Count - 3);
            unit.UpgradeCosts = GetPriceValues(slice);
        }

        {
            var unit = Account.Fortress.Units[FortressUnitType.Archer];
            // Archers read entries 6 to 8, so the raw list must hold at least nine values or the
            // indexer throws.
            var slice = data.Slice(6, data.Count - 6);
            unit.UpgradeCosts = GetPriceValues(slice);
        }
    }

    /// <summary>
    /// The fixed order is next level, wood, stone. int.Parse throws on non-numeric text, and
    /// nothing in this class catches it.
    /// </summary>
    private static Dictionary<CostType, int> GetPriceValues(List<string> data) =>
        new()
        {
            { CostType.NextLevel, int.Parse(data[0]) },
            { CostType.Wood, int.Parse(data[1]) },
            { CostType.Stone, int.Parse(data[2]) }
        };
}
