/*
 * Decides on gear changes for the account and its three companions and sends them: it buys shop
 * items the evaluator scores as better, equips better bag items slot by slot, fills and upgrades
 * sockets with bag gems, starts witch enchanting, and swaps with the Manequin set when a simulated
 * fight or its rune bonus favours it. Settings flags pick which fighters and actions run, and a
 * manual call skips the global switches. Every change goes through RefAccount.Send, and the
 * IItemEvaluator singleton supplies all boost scores. Empty sockets are filled before filled ones
 * are upgraded, so the best gems go to empty sockets first.
 */
using TorleLix.Updater;
using TorleLix.Properties;

namespace TorleLix.Common;
#pragma warning disable IDE0019, IDE0060
public class ItemTasker(Account a) : ItemTaskerBase(a) {
    protected override LogSource LogSource => LogSource.Equipment;

    /// <summary>
    /// Returns true if any item was bought. A manual call skips the global check, but each fighter
    /// is still filtered by its own buy flag, so with both buy flags off even a manual call buys
    /// nothing.
    /// </summary>
    public bool DoBuy(bool manual = false) {
        if (!(Settings.BuyBetterItems || Settings.BuyBetterItemsCompanion || manual)) {
            return false;
        }
        var hasBought = false;
        foreach (var fighter in GetToEquipFighters(manual).Where(x => (x is Account && Settings.BuyBetterItems) || (x is not Account && Settings.BuyBetterItemsCompanion))) {
            // The non-short-circuit | makes sure the charm shop is still checked after the weapon
            // shop has bought something.
            hasBought |= BuyBetterInShop(fighter, WeaponStore) | BuyBetterInShop(fighter, CharmStore);
        }
        return hasBought;
    }

    /// <summary>
    /// The list follows the equip flags, not the buy flags. The account comes first, and companion
    /// slots that are null are skipped.
    /// </summary>
    private List<EquippableFighter> GetToEquipFighters(bool manual) {
        List<EquippableFighter> fighters = [];
        if (Settings.EquipBetterItems || manual) {
            fighters.Add(RefAccount);
        }
        if (Settings.EquipCompanion || manual) {
            if (CompanionWarrior != null) {
                fighters.Add(CompanionWarrior);
            }

            if (CompanionScout != null) {
                fighters.Add(CompanionScout);
            }

            if (CompanionMage != null) {
                fighters.Add(CompanionMage);
            }
        }
        return fighters;
    }

    private bool BuyBetterInShop(EquippableFighter fighter, Shop shop) {
        var hasBought = false;
        // Each candidate is tried on its own, so one rejected or failed purchase does not stop the
        // rest.
        foreach (var (pos, item, boost) in shop.GetBetterItems(fighter)) {
            hasBought |= BuyBetterItem(item, pos, boost, shop);
        }
        return hasBought;
    }

    /// <summary>
    /// Rejects items under the minimum boost. Also rejects mushroom-priced items when mushroom
    /// buying is off or would drop the balance under the reserve, and any item priced above the
    /// mushroom cap; e.g. with 50 mushrooms, a reserve of 40 and a price of 15, 35 &lt; 40 rejects
    /// it.
    /// </summary>
    private bool ShouldBuy(Item it, double boost) {
        if (boost < Settings.MinItemBoughtBoostInPercent) {
            return false;
        }
        if ((it.MushroomPrice > 0 && (!Settings.BuyBetterItemsMushrooms || RefAccount.Mushrooms - it.MushroomPrice < Settings.MinMushrooms)) || (it.MushroomPrice > Settings.MaxItemMushroomPrice)) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Buys at once when gold covers the price and otherwise passes the buy as a callback to
    /// MoneySaver. The returned flag only reflects a purchase if the callback has already run when
    /// this method returns.
    /// </summary>
    private bool BuyBetterItem(Item it, ShopPosition pos, double boost, Shop shop) {
        var hasBought = false;
        if (!ShouldBuy(it, boost)) {
            return hasBought;
        }
        void buy() {
            // Skips the purchase when the shop slot no longer holds the same item by the time the
            // callback runs.
            if (it.Identifier != shop[pos].Identifier) {
                return;
            }
            BagPosition? newPos = null;
            try {
                newPos = shop.Buy(pos, true);
                if (newPos is not null) {
                    hasBought = true;
                }
            } catch (BagIsFullException) {
                LogWarn(Resources.inventarVollItem);
            } catch (IndexOutOfRangeException e) {
                TorleLixUpdater.Instance.reportError(new LogEntry(LogSource.Equipment, LogWeight.Error, "IOORException bei Anlegen eines Items - Infos: " + newPos + ", " + pos + ", " + Bag?.RealFreeSlots.Count(), "ErrorindoBot", e));
            }
        }

        // The comparison is strict, so a price exactly equal to EffectiveGold takes the saving
        // path.
        if (it.SellPrice < RefAccount.EffectiveGold) {
            buy();
        } else {
            RefAccount.Taskers.MoneySaver.saveMoney(it.SellPrice, buy, this, it, string.Format(Resources.SaveMoneyBuyItem, it.SellPrice, boost));
        }
        return hasBought;
    }

    /// <summary>
    /// Companions are handled only when the warrior companion exists, and then all three are
    /// passed. The account is refreshed once, and only if some socket changed.
    /// </summary>
    public void DoInsertGems() {
        if (Settings.EquipGems) {
            var hasChanged = DoInsertGems(RefAccount);
            if (RefAccount.CompanionWarrior != null) {
                hasChanged |= DoInsertGems(RefAccount.CompanionWarrior);
                hasChanged |= DoInsertGems(RefAccount.CompanionMage);
                hasChanged |= DoInsertGems(RefAccount.CompanionScout);
            }
            if (hasChanged) {
                RefAccount.update();
            }
        }
    }

    /// <summary>
    /// Collects the bag gems the evaluator finds useful (limited to the selected gem types under
    /// manual selection). That one list is shared and shrinks as gems are used: empty sockets are
    /// filled first, then filled ones are optionally upgraded from what remains.
    /// </summary>
    private bool DoInsertGems<T>(T fighter) where T : EquippableFighter {
        var eval = IItemEvaluator.Instance;

        var availableGems = RefAccount.Bag.GetItems<Gem>(gem => eval.IsUsefulFor(fighter, gem, null) && (!Settings.EquipGemsManualSelection || Settings.EquipGemType.HasFlag(gem.GemType))).ToList();

        if (availableGems.IsEmpty()) {
            return false;
        }
        // A null item counts as having no socket.
        var equippedItemsWithSockets = fighter.getItems().Where(item => item?.HasSocket ?? false).ToArray();       
        var hasChanged = InsertGemInEmptySockets(fighter, equippedItemsWithSockets, availableGems, eval);
        if (Settings.EquipGemsReplace) {
            hasChanged |= ReplaceEquippedGems(fighter, equippedItemsWithSockets, availableGems, eval);
        }
        return hasChanged;
    }

    /// <summary>
    /// For each empty socket this picks the gem with the highest boost for that item. A failed send
    /// leaves the gem available for the next socket, and a success removes it so it is not used
    /// twice. Dispatch uses the generic type T, so T must be exactly Companion or Account.
    /// </summary>
    private bool InsertGemInEmptySockets<T>(T fighter, Item[] equippedItemsWithSockets, List<(BagPosition pos, Gem gem)> availableGems, IItemEvaluator eval) where T : EquippableFighter {
        var hasChanged = false;
        foreach (var equipped in equippedItemsWithSockets.Where(item => item != null && item.Gem.GemType == GemType.None)) {
            if (!availableGems.IsEmpty()) {
                var bestGem = availableGems.OrderByDescending(val => eval.CheckGemBoost(fighter, equipped, val.gem)).First();
                Response r = null;
                if (typeof(T) == typeof(Companion)) {
                    r = RefAccount.Send(new EquipCompanionCommand(bestGem.pos, fighter.GetClass(), bestGem.gem, equipped.Position));
                } else if (typeof(T) == typeof(Account)) {
                    r = RefAccount.Send(new EquipCommand(bestGem.pos, bestGem.gem, equipped.Position));
                } else {
                    throw new ArgumentException("Fighter has to be Companion or Account", nameof(fighter));
                }
                if (r.IsError) {
                    RefAccount.Log.writeLog(string.Format(Resources.GemDebugInsertGemError, r.ErrorType), LogWeight.Info, LogSource.Equipment);
                    continue;
                }
                hasChanged = true;
                availableGems.Remove(bestGem);
                RefAccount.Log.writeLog(string.Format(Resources.GemDebugInsertGemSuccess, fighter.getName(), rm.GetString(bestGem.gem.GemType.ToString()), bestGem.gem.Value, equipped.Position), LogWeight.Info, LogSource.Equipment);
            }
        }
        return hasChanged;
    }

    private bool ReplaceEquippedGems<T>(T fighter, Item[] equippedItemsWithSockets, List<(BagPosition pos, Gem gem)> availableGems, IItemEvaluator eval) where T : EquippableFighter {
        // Pairs every filled, non-legendary socket with every remaining gem and keeps pairs whose
        // boost reaches the configured minimum, converted from percent (5 becomes 0.05). The list
        // is sorted ascending so the best pair sits last.
        var deltas = equippedItemsWithSockets
            .Where(item => item != null && item.Gem.GemType != GemType.None)
            .SelectMany(i => availableGems.Select(g => (i, g, eval.CheckGemBoost(fighter, i, g.gem))).Where(x => x.Item3 >= Settings.EquipGemsReplaceMinDifference / 100d && x.i.Gem.GemType != GemType.Legendary))
            .OrderBy(x => x.Item3)
            .ToList();
        var hasChanged = false;
        // Greedy from the best pair: pairs whose gem was already used are dropped. After a
        // successful replacement, every other pair for that item is dropped, so each socket
        // changes at most once per run.
        while (deltas.Count > 0) {
            var (equipped, (pos, gem), boost) = deltas.Last();
            if (!availableGems.Contains((pos, gem))) {
                deltas.RemoveAt(deltas.Count - 1);
                continue;
            }

            ICommand comm = typeof(T) switch {
                var t when t == typeof(Companion) => new EquipCompanionCommand(pos, fighter.GetClass(), gem, equipped.Position),
                var t when t == typeof(Account) => new EquipCommand(pos, gem, equipped.Position),
                _ => throw new ArgumentException("Fighter has to be Companion or Account", nameof(fighter))
            };
            var r = RefAccount.Send(comm);
            if (r.IsError) {
                deltas.RemoveAt(deltas.Count - 1);
                RefAccount.Log.writeLog(string.Format(Resources.GemDebugReplaceGemError, r.ErrorType), LogWeight.Info, LogSource.Equipment);
                continue;
            }

            hasChanged = true;
            availableGems.Remove((pos, gem));
            deltas.RemoveAll(v => Equals(equipped, v.Item1));
            // The boost is logged as a percent rounded to two places, e.g. 0.1234 becomes 12.34.
            RefAccount.Log.writeLog(string.Format(Resources.GemDebugReplaceGemCompanionSuccess, fighter.getName(), equipped.Position, Math.Round(boost * 100, 2)), LogWeight.Info, LogSource.Equipment);
        }

        return hasChanged;
    }

    public void DoEquipping(bool manual = false) {
        if (!(Settings.EquipBetterItems || Settings.EquipCompanion || manual)) {
            return;
        }

        var eval = IItemEvaluator.Instance;

        GetToEquipFighters(manual).ForEach(f => EquipBetterItems(f, eval));
    }
    
    /// <summary>
    /// Sends one equip command per slot chosen by GetBetterItemList. The account command names the
    /// target slot, so an assassin weapon can go into the shield slot, while the companion command
    /// carries the class instead. The current item is read before sending.
    /// </summary>
    private void EquipBetterItems(EquippableFighter fighter, IItemEvaluator eval) {
        foreach (var kvp in GetBetterItemList(fighter, eval)) {
            var (type, (pos, boost, it)) = kvp;
            var currentItem = fighter.getItem(type);
            ICommand comm = fighter is Account ? new EquipCommand(pos, it, type) : new EquipCompanionCommand(pos, fighter.GetClass(), it);
            if (RefAccount.Send(comm).IsSuccess) {
                if (currentItem is not null) {
                    LogInfo(string.Format(Resources.ItemEquipped, fighter.getName(), Math.Round(boost, 2), type.ToLocalizedString()));
                } else {
                    LogInfo(string.Format(Resources.ItemEquippedFirstItem, fighter.getName(), type.ToLocalizedString()));
                }
            }
        }
    }

    /// <summary>
    /// Keeps one candidate per slot. Items are skipped when the fighter cannot wear them, when the
    /// evaluator finds them not useful against the item now in that slot, or when the boost does
    /// not exceed the minimum.
    /// </summary>
    private Dictionary<ItemType, (BagPosition, double, Item)> GetBetterItemList(EquippableFighter fighter, IItemEvaluator eval) {
        var newItems = new Dictionary<ItemType, (BagPosition, double, Item)>();
        foreach ((var bagPos, var i) in Bag.GetItems<Item>()) {
            if (!fighter.canEquipItem(i)) {
                continue;
            }
            var itemPos = i.Position;
            if (!eval.IsUsefulFor(fighter, i, fighter.getItem(i.Position))) {
                continue;
            }
            var originalBoost = eval.CheckItemBoost(fighter, i, reportValues: true);
            if (originalBoost <= Settings.MinItemBoostInPercent) {
                continue;
            }
            var ((typeOld, boostOld), (typeNew, boostNew)) = RescoreAssassin(itemPos, originalBoost, fighter, eval, i);

            // If the preferred slot already has a candidate, the new item is stored under its
            // alternate slot. This happens only if it beats that candidate and beats or fills the
            // alternate slot; e.g. weapon A at 0.3 under Weapon, then B at 0.4 as weapon and 0.2
            // as shield: 0.3 < 0.4 and Shield is empty, so B goes to Shield.
            if (newItems.TryGetValue(typeOld, out var candidate)) {
                if (candidate.Item2 < boostOld && (!newItems.TryGetValue(typeNew, out var alternate) || alternate.Item2 < boostNew)) {
                    newItems[typeNew] = (bagPos, boostNew, i);
                }
            } else {
                newItems[typeOld] = (bagPos, boostOld, i);
            }
        }

        return newItems;
    }

    /// <summary>
    /// Scores an assassin weapon in both the weapon and shield slots and returns the better slot
    /// first; e.g. 0.2 as weapon and 0.5 as shield gives ((Shield, 0.5), (Weapon, 0.2)). For any
    /// other item, both entries are the original slot and boost.
    /// </summary>
    private static ((ItemType, double), (ItemType, double)) RescoreAssassin(ItemType itemPos, double originalBoost, EquippableFighter fighter, IItemEvaluator eval, Item i) {
        var typeOld = itemPos;
        var typeNew = itemPos;
        var boostOld = originalBoost;
        var boostNew = originalBoost;
        if (fighter.GetClass() == ClassType.Assassin && itemPos == ItemType.Weapon) {
            boostOld = eval.CheckItemBoost(fighter, i, ItemType.Weapon, false);
            boostNew = eval.CheckItemBoost(fighter, i, ItemType.Shield, false);

            typeNew = ItemType.Shield;

            if (boostOld < boostNew) {
                typeOld = ItemType.Shield;
                typeNew = ItemType.Weapon;
                (boostOld, boostNew) = (boostNew, boostOld);
            }
        }

        return ((typeOld, boostOld), (typeNew, boostNew));
    }


    /// <summary>
    /// Enchants only when enabled and the witch is available at the account's level.
    /// </summary>
    public void DoEnchanting() {
        if (Settings.EnchantItems && Witch.IsWitchAvailable(RefAccount.Level)) {
            RefAccount.Server.Witch.EnchantAll(RefAccount);
        }
    }

    /// <summary>
    /// Builds one fighter in the current gear and one in the Manequin gear, runs 10,000 simulated
    /// battles between them, and swaps when the first result is below 0.5. A failed swap is logged
    /// and not retried.
    /// </summary>
    public void SwapToBattleEquipment() {
        var equip = RefAccount.Manequin;
        if (equip is null) {
            return;
        }

        UpgradeableFighter fighter = new(RefAccount);
        BattleFighter current = new(fighter);
        fighter.Equipment = equip;
        BattleFighter withManequin = new(fighter);
        if (new Battle(current, withManequin).CalcWinrate(10000).Item1 < 0.5) {
            var r = RefAccount.Send(new SwapManequin());
            LogInfo("Swapping equipment with manequin for it's attributes");
            if (r.IsError) {
                LogError("Could not swap equipment: " + r.ErrorString);
            }
        }
    }

    public void SwapToBonusEquipment() {
        var equip = RefAccount.Manequin;
        if (equip is null) {
            return;
        }
        // Scores a set as gold plus XP plus epic chance, with item quality counted ten times; e.g.
        // 10, 5, 2 and 3 give 10+5+2+30 = 47.
        int totalRewardBonus(Equipment equip) {
            var g = equip.TotalRuneBonus(RuneType.QuestGold);
            var xp = equip.TotalRuneBonus(RuneType.QuestXP);
            var eg = equip.TotalRuneBonus(RuneType.EpicChance);
            var i = equip.TotalRuneBonus(RuneType.ItemQuality);
            LogInfo($"Bonus: gold {g}%, xp: {xp}%, epic: {eg}%, item: {i}");
            return g + xp + eg + (i * 10);
        }
        var manequinBonus = totalRewardBonus(equip);
        var equippedBonus = totalRewardBonus(RefAccount.Equipment);

        // The comparison is strict, so a tie keeps the current equipment.
        if (manequinBonus > equippedBonus) {
            LogInfo("Swapping equipment with manequin for it's bonus runes");

            var r = RefAccount.Send(new SwapManequin());
            if (r.IsError) {
                LogError("Could not swap equipment: " + r.ErrorString);
            }
        }
    }
}
