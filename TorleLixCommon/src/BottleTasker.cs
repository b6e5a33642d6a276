/*
 * Buys, equips and browses for potions for one account and keeps its daily counters in the SQLite
 * store. doBuyUsefulBottles is the entry point: it buys what the shop offers now and, at most once
 * per calendar day, spends mushrooms browsing for new stock, buying again after each browse. A
 * purchase run can first spend a daily gold budget on the cheapest gold-only items. It then buys
 * useful potions that pass the size settings and the gold and mushroom reserves, and hands any
 * gold shortfall to the money saver with a retry callback. DoUseBottles equips bag potions into
 * free slots or replaces an equipped potion of the same type.
 */
using TorleLix.Properties;
using System;
using System.Linq;
using TorleLix.Utilities;

namespace TorleLix.Common;

public class BottleTasker : ItemTaskerBase {
    protected override LogSource LogSource => LogSource.Shop;
    /// <summary>
    /// Day on which usedGoldForBuyingFree was last reset. It starts at the last browse day, so a
    /// new tasker resets the budget unless browsing already ran today.
    /// </summary>
    private DateTime resetedGoldforBuying;
    private double _moneyUsedForBuyingFree;

    public BottleTasker(Account a) : base(a) {
        resetedGoldforBuying = LastBrowsedBottles;
        // The store holds whole hundredths, and dividing by 100d restores the fraction, e.g. a
        // stored 12345 becomes 123.45. The setter then writes the value back.
        usedGoldForBuyingFree = ISqliteDao.Instance.GetBrowsingMoney(RefAccount.Server.Url, RefAccount.Name) / 100d;
    }

    /// <summary>
    /// Read from SQLite on every access; the setter flushes at once so the browse day survives a
    /// restart.
    /// </summary>
    public DateTime LastBrowsedBottles {
        get => ISqliteDao.Instance.GetLastBrowsedBottles(RefAccount.Server.Url, RefAccount.Name);
        private set {
            ISqliteDao.Instance.SetLastBrowsedBottles(RefAccount.Server.Url, RefAccount.Name, value);
            ISqliteDao.Instance.Flush();
        }
    }

    /// <summary>
    /// The setter stores value*100 rounded to an integer, e.g. 123.456 is stored as 12346 and reads
    /// back as 123.46 later, while the in-memory field keeps the unrounded value.
    /// </summary>
    public double usedGoldForBuyingFree {
        get => _moneyUsedForBuyingFree;
        set {
            ISqliteDao.Instance.SetBrowsingMoney(RefAccount.Server.Url, RefAccount.Name, (int) Math.Round(value * 100, 0));
            _moneyUsedForBuyingFree = value;

        }
    }

    #region buy useful bottles

    /// <summary>
    /// Does nothing unless BuyBottles is set and the account is started; browsing runs only if the
    /// last browse was before today.
    /// </summary>
    public void doBuyUsefulBottles() {
        if(Settings.BuyBottles && RefAccount.IsStarted) {
            BuyUsefulBottles();
            if (LastBrowsedBottles < DateTime.Today)
                BrowseForBottles();
        }
    }

    public void BuyUsefulBottles(bool ignMinGold = false) {
        // Resets the free-buying budget the first time this runs on a new day.
        if (resetedGoldforBuying < DateTime.Today) {
            usedGoldForBuyingFree = 0;
            resetedGoldforBuying = DateTime.Today;
        }
        if (RefAccount.Settings.BuyAllItemsWithoutMushrooms) {
            try
            {
                BuyTrashItemsForDiscovery();
            }
            catch (BagIsFullException)
            {
                // Nothing to do
            }
        }
        // Up to three buying passes; the loop ends early when a pass returns false (nothing
        // useful, or money saving requested) or the bag is full.
        for(var i = 0; i<=2; i++) {
            try {
                if (!BuyCurrentlyAvailableBottles(ignMinGold))
                    break;
            } catch (BagIsFullException) {
                RefAccount.Log.writeLog(Resources.inventarVollFlaschen, LogWeight.Warn, Common.LogSource.Shop, null, false);
                break;
            }
        }
    }

    /// <summary>
    /// Collects the shop positions that hold potions useful to this account, then buys each allowed
    /// one. Returns false when there is nothing to buy or gold runs short, and true after a full
    /// pass even if every potion was skipped.
    /// </summary>
    private bool BuyCurrentlyAvailableBottles(bool ignMinGold) {
        var buyPotions = CharmStore.GetItems(ItemType.Potion).Select(a =>
        {
            if (a.Item2 is not Potion item || !item.IsUsefulFor(RefAccount))
            {
                return ((ShopPosition, Potion)?)null;
            }

            return (a.Item1, item);
        })
            .OfType<(ShopPosition, Potion)>()
            .ToList();

        if(buyPotions.Count == 0)
            return false;

        foreach (var (position, pot) in buyPotions)
        {
            // Size filter: Small and Medium follow their own settings; for XXL, Eternal_Life
            // potions follow BuyBottlesLife and all others follow BuyBottlesXXL; other sizes pass.
            switch(pot.PotionSize) {
                case PotionSize.Small:
                    if(!RefAccount.Settings.BuyBottlesSmall) continue;
                    break;
                case PotionSize.Medium:
                    if (!RefAccount.Settings.BuyBottlesMedium) continue;
                    break;
                case PotionSize.XXL:
                    if (pot.PotionType != PotionType.Eternal_Life && !RefAccount.Settings.BuyBottlesXXL) continue;
                    if (pot.PotionType == PotionType.Eternal_Life && !RefAccount.Settings.BuyBottlesLife) continue;
                    break;
            }
            // Gold-only potions always qualify. Mushroom potions need BuyBottlesLifeMushrooms and
            // a price that leaves MinMushrooms intact, e.g. 20 mushrooms with a minimum of 5 allow
            // prices up to 15.
            if(pot.MushroomPrice <= 0 || (RefAccount.Settings.BuyBottlesLifeMushrooms && pot.MushroomPrice <= RefAccount.Mushrooms - RefAccount.Settings.MinMushrooms)) {
                // ignMinGold is true on the money saver's retry, which lets the full Gold be spent
                // instead of EffectiveGold.
                var availableGold = ignMinGold ? RefAccount.Gold : RefAccount.EffectiveGold;
                if(pot.SellPrice > availableGold) {
                    // Hands the shortfall to the money saver with BuyUsefulBottles(true) as the
                    // callback and ends this pass, so later potions are not bought in the
                    // meantime.
                    RefAccount.Taskers.MoneySaver.saveMoney(pot.SellPrice, () => BuyUsefulBottles(true), RefAccount, "UsefulBottles", string.Format(Resources.SaveMoneyBuyBottles, pot.SellPrice));
                    return false;
                } else {
                    RefAccount.Log.writeLog(Resources.KaufeFlasche, LogWeight.Info, Common.LogSource.Shop, null, false);
                    // The second argument tells Buy whether the potion costs mushrooms.
                    CharmStore.Buy(position, pot.MushroomPrice > 0);
                }
            }
        }
        return true;
    }
    private void BuyTrashItemsForDiscovery() {
        // Each round buys the cheapest gold-only item whose price is strictly below the remaining
        // daily budget and within EffectiveGold. The loop ends when the account stops, the budget
        // is used up, no item fits or Buy returns null.
        while(RefAccount.IsStarted && usedGoldForBuyingFree < RefAccount.Settings.BuyAllItemsWithoutMushroomsMaxGoldUsage) {
            var (position, item) = CharmStore.GetItems(_ => true).Where(kv => kv.Item2 != null &&
                kv.Item2.MushroomPrice == 0 && RefAccount.Settings.BuyAllItemsWithoutMushroomsMaxGoldUsage - usedGoldForBuyingFree > kv.Item2.SellPrice &&
                kv.Item2.SellPrice <= RefAccount.EffectiveGold).OrderBy(i => i.Item2.SellPrice).FirstOrDefault();
            if(item == null)
                break;
            // Checks the chosen item's mushroom price again and leaves the method rather than
            // spend mushrooms.
            if(item.MushroomPrice > 0) {
                RefAccount.Log.writeLog("Buy free nearly bought an item with shrooms", LogWeight.Debug, LogSource.Mushrooms, null, false);
                return;
            }
            if (CharmStore.Buy(position) != null) {
                usedGoldForBuyingFree += item.SellPrice;
                // A bought potion triggers Bag.Sell and then DoUseBottles(false), which still
                // honours the UseBottles setting.
                if(item.Position == ItemType.Potion) {
                    RefAccount.Bag.Sell();
                    DoUseBottles(false);
                }
            } else {
                break;
            }
        }
    }
    #endregion

    #region use bottles
    /// <summary>
    /// manual bypasses the UseBottles setting. Life potions are handled only with UseLifePotions.
    /// If a potion of the same type is equipped, a replacement is tried; otherwise the potion is
    /// equipped when it is useful and one of the three slots is empty.
    /// </summary>
    public void DoUseBottles(bool manual = false) {
        if(!Settings.UseBottles && !manual)
            return;

        var potsInBag = Bag.GetItems<Potion>();
        foreach(var item in potsInBag)
        {
            var pos = item.Item1;
            var pot = item.Item2;
            if(pot.PotionType != PotionType.Eternal_Life || Settings.UseLifePotions){
                var (equippedPosition, equippedPotion) = RefAccount.HasPotionEquipped(pot.PotionType);
                if (equippedPotion != null) {
                    //We already have a potion of that type equipped
                    ReplaceCurrentBottle(equippedPosition, equippedPotion, pos);
                } else if(pot.IsUsefulFor(RefAccount)) {
                    if(RefAccount.Potion1 == null || RefAccount.Potion2 == null || RefAccount.Potion3 == null) {
                        //We got some free slots, yay
                        if(RefAccount.Send(new EquipCommand(pos, pot)).IsError) {
                            RefAccount.Send(new PollCommand());
                        } else {
                            Log.writeLog(string.Format(Resources.SetzeFlascheEin, pos), LogWeight.Info, Common.LogSource.Equipment, null, false);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Replaces only with a potion at least as large as the equipped one; a smaller potion returns
    /// without sending anything. The bag position must actually hold a potion.
    /// </summary>
    void ReplaceCurrentBottle(int equippedPosition, Potion equippedPotion, BagPosition posOfNewPotion) {
        if (Bag[posOfNewPotion] is not Potion replacementpotion) {
            LogWarn("Replacement bottle position did not contain bottle");
            return;
        }

        // Stays empty when equippedPotion is null, in which case the log line after a successful
        // equip is empty too.
        var longerBottleReplacement = "";
        if (equippedPotion != null) {
            if (replacementpotion.PotionSize == equippedPotion.PotionSize) {
                longerBottleReplacement = string.Format(Resources.LongerBottle, equippedPosition);
            } else if (replacementpotion.PotionSize > equippedPotion.PotionSize) {
                longerBottleReplacement = string.Format(Resources.LongerLargerBottle, equippedPosition);
            } else if (replacementpotion.PotionSize < equippedPotion.PotionSize) {
                return;
            }
        }
        var response = RefAccount.Send(new EquipCommand(posOfNewPotion, replacementpotion));
        if(!response.IsError) {
            Log.writeLog(longerBottleReplacement, LogWeight.Info, Common.LogSource.Equipment, null, false);
        }
    }

    #endregion
    #region browse bottles
    /// <summary>
    /// Requires login. Each of up to UseMushForBrowseForBottles rounds buys first and then browses,
    /// and stops once mushrooms are at or below MinMushrooms. A final buy covers the last browse,
    /// and the browse day is recorded even if no round ran.
    /// </summary>
    public void BrowseForBottles() {
        if (!RefAccount.IsLoggedIn)
            return;

        var maxBrowse = RefAccount.Settings.UseMushForBrowseForBottles;
        for (var i = 0; i < maxBrowse; i++) {
            if (RefAccount.Mushrooms <= RefAccount.Settings.MinMushrooms)
                break;
            BuyUsefulBottles();
            CharmStore.Browse();
        }
        BuyUsefulBottles();
        this.LastBrowsedBottles = DateTime.Today;
    }
    #endregion

}
