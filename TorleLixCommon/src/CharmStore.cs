/*
 * A shop that buys every quick sand glass it offers and the first scrapbook, selling from the bag
 * first when the bag is full. When gold is short, the purchase goes to the account's MoneySaver
 * with the method itself as the callback, so the whole purchase is tried again once the money is
 * saved. A BagIsFullException from Buy ends buying and is logged.
 */
using TorleLix.Properties;

namespace TorleLix.Common;

public class CharmStore(Account acc, List<string> data) : Shop(acc, data)
{
    public override string EggName => "Fluoch";

    public void BuyGlass() {
        List<(ShopPosition, QuickSandGlassOrGral)> glasses = [.. this.GetItems(ItemType.QuickSandGlass).Select(a => a.Item2 is QuickSandGlassOrGral item ? (a.Item1, item) : (a.Item1, (QuickSandGlassOrGral)null)).OfType<(ShopPosition, QuickSandGlassOrGral)>()];
        // An empty list returns before anything is sold from the bag.
        if(glasses.Count == 0) {
            return;
        }

        if(this.Account.Bag.IsFull) {
            this.Account.Bag.Sell();
        }
        foreach(var (pos, glass) in glasses) {
            var amount = glass.Amount;
            // Gold must be strictly greater than the price, so a price equal to the gold is also
            // deferred. Each glass is checked against the current gold: with 100 gold and prices
            // 80 and 120, the first is bought and the second is deferred.
            if(glass.SellPrice >= this.Account.EffectiveGold) {
                this.Account.Taskers.MoneySaver.saveMoney(glass.SellPrice, this.BuyGlass, this.Account, "Glass", string.Format(Resources.SaveMoneyBuyGlass + $" ({amount})", glass.SellPrice));
            } else {
                // könnte sein, dass er schon voll wurde! dann stoppen!
                try {
                    if(this.Buy(pos).HasValue) {
                        this.Account.Log.writeLog(Resources.QuickSandGlassBuy + $" ({amount})", LogWeight.Info, LogSource.Shop);
                    }
                } catch(BagIsFullException) {
                    this.Account.Log.writeLog(Resources.inventarVollGlas, LogWeight.Info, LogSource.Shop);
                    // The bag filled during the loop, so the remaining glasses are skipped.
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Uses a fixed threshold of 50 gold. After a purchase it refreshes the account and, if an
    /// Album feature is listed as unlockable, sends the command to unlock it.
    /// </summary>
    public void BuyScrapbook() {
        var (pos, item) = this.GetItems(ItemType.Scrapbook).FirstOrDefault();

        if(item == null) {
            return;
        }
        
        if(this.Account.Bag.IsFull) {
            this.Account.Bag.Sell();
        }
        
        // Checked again because selling may leave the bag still full.
        if(this.Account.Bag.IsFull) {
            this.Account.Log.writeLog(Resources.inventarVollSammelalbum, LogWeight.Warn, LogSource.Shop);
            return;
        }
        if(this.Account.EffectiveGold < 50) {
            this.Account.Taskers.MoneySaver.saveMoney(50, this.BuyScrapbook, this.Account, "Scrapbook", string.Format(Resources.SaveMoneyBuyScrapbook, 50));
            return;
        }
        
        try {
            if(!this.Buy(pos).HasValue) {
                return;
            }
            this.Account.Log.writeLog(Resources.ScrapbookBuy, LogWeight.Info, LogSource.Shop);
            // update runs before UnlockableFeatures is read.
            this.Account.update();
            var unlockable = this.Account.UnlockableFeatures.FirstOrDefault(f => f.Type == UnlockableFeatureType.Album);
            if(unlockable != default(UnlockableFeature)) {
                // Draw album
                this.Account.Send(new UnlockFeatureCommand(unlockable.Type, unlockable.SubType));
            }
        } catch(BagIsFullException) {
            this.Account.Log.Warn(Resources.inventarVollSammelalbum, LogSource.Shop);
        } catch(InvalidOperationException) {
            this.Account.Taskers.MoneySaver.saveMoney(50, this.BuyScrapbook, this.Account, "Scrapbook", string.Format(Resources.SaveMoneyBuyScrapbook, 50));
        }        
    }

    public override string ToString() => Resources.Zauberladen;
}
