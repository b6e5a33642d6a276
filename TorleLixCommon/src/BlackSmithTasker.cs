/*
 * Runs a dismantling pass over sellable bag items when the smith allows it and, unless the
 * settings say otherwise, only when the bag is full.
 */
using TorleLix.Common;
using TorleLix.Utilities;
using System.Linq;

namespace TorleLix.Common;

public class BlacksmithTasker : Tasker
{
    public BlacksmithTasker(Account a)
        : base(a)
    {
    }

    protected override LogSource LogSource
        => LogSource.Core;

    public void DoDismantling()
    {
        var smith = RefAccount.Blacksmith;
        if (smith == null || !smith.DismantleAllowed)
        {
            return;
        }

        if (!Settings.BlackSmithDismantleOnNonFullInventory && !RefAccount.Bag.IsFull)
        {
            return;
        }

        // Items are sorted cheapest first and copied to an array, so the daily limit is used on
        // the lowest-value items and dismantling cannot change the list being iterated.
        foreach (var (position, item) in RefAccount.Bag.GetSellableItems(false, false).OrderBy(a => a.Item2.SellPrice).ToArray())
        {
            if (item == null)
                continue;

            if (!smith.DismantleAllowed)
            {
                break;
            }

            if (smith.IsAllowedToDismantle(item))
            {
                smith.Dismantle(item, position);
            }
            else if (item.SellPrice > 0 && smith.ValueDismantledToday >= Settings.BlackSmithDismantleMaxValueItems)
            {
                // Items come in ascending price, so once a priced item is refused at the limit,
                // every later item is priced and would be refused too.
                break;
            }
        }
    }
}
