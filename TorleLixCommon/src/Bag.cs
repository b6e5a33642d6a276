/*
 * Keeps the character's bag as an array with one entry per slot, null for empty, and refreshes it
 * from a server string in Update. Free-slot queries skip the number of empty slots the settings
 * ask to keep free, so IsFull can be true while some slots are empty. Selling runs from Sell() to
 * Sell(SellType), which orders the candidates from GetSellableItems (filtered by IsAllowedToSell
 * and, optionally, by usefulness to fighters) and passes each slot to Sell(BagPosition[]). That
 * method dismantles the item, drops it to the witch or sells it in the shop. Update locks and may
 * grow the shared Items array, while every other member indexes it by BagPosition.RawIndex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorleLix.Common;
using TorleLix.Properties;

namespace TorleLix.Common;

/// <summary>
/// Sell(SellType) handles LeastValuable, MostValuable and UnusedBottle explicitly; the other two
/// members take its default branch.
/// </summary>
public enum SellType {
    LeastValuable,
    MostValuable,
    UnusedBottle,
    UnusedBottleNotForWitch,
    UnusedBottleForToilet
}

public class Bag : GameElement {
    /// <summary>
    /// Base slot count, before the Treasury level is added in SlotCount.
    /// </summary>
    private const int BAG_SLOTS = 5;
    /// <summary>
    /// Number of list entries per item in the server string; Update reads item n starting at entry
    /// 19 * n.
    /// </summary>
    private const int ITEM_ENTRIES = 19;

    #region Properties

    private Item[] Items { get; set; }

    /// <summary>
    /// Update locks on this rather than on Items, which it may replace inside the lock.
    /// </summary>
    private readonly object itemsLock = new();

    /// <summary>
    /// ElementAtOrDefault returns null for an index outside the array instead of throwing.
    /// </summary>
    public Item this[BagPosition i] => Items.ElementAtOrDefault(i.RawIndex);

    #endregion

    #region Constructors

    //----------Constructor / Destructor-----------------------

    public Bag(Account acc) : base("Bag", acc) {
        // Sized once from SlotCount; Update can grow the array later but never shrinks it.
        Items = new Item[SlotCount()];
    }

    /// <summary>
    /// Treasury level 3 gives 5 + 3 = 8 slots. A missing fortress or building counts as level 0,
    /// and int.Max keeps a negative level from going below 5.
    /// </summary>
    public int SlotCount() => BAG_SLOTS + int.Max(Account.Fortress?.Buildings?[FortressBuildingType.Treasury]?.Level ?? 0, 0);
   #endregion Constructors

    #region Methods

    /// <summary>
    /// Yields the indices of null entries in slot order.
    /// </summary>
    public IEnumerable<BagPosition> RealFreeSlots => Items.Index().Where(a => a.Item == null).Select(a => new BagPosition(a.Index));
    /// <summary>
    /// The first KeepFree empty slots are skipped: with empty slots 2, 4 and 6 and KeepFree 1, the
    /// result is 4 and 6.
    /// </summary>
    public IEnumerable<BagPosition> FreeSlots => RealFreeSlots.Skip(KeepFree);
    /// <summary>
    /// Casting to nullable makes FirstOrDefault return null when nothing is free, rather than a
    /// default struct that would mean slot 0.
    /// </summary>
    public BagPosition? FreeSlot => FreeSlots.Select(a => (BagPosition?)a).FirstOrDefault();
    /// <summary>
    /// True when there are no more empty slots than KeepFree.
    /// </summary>
    public bool IsFull => FreeSlot == null;
    public int KeepFree => Account.Settings.KeepSlotsFree;

    //----------Methods----------------------------------------

    public override string ToString() {
        // Shows occupied slots over total slots, for example 3/8.
        int itemCount = Items.Length;
        int itemCountWithoutNull = Items.Count(a => a != null);
        return $"{itemCountWithoutNull}/{itemCount}";
    }

    public bool Update(string backpack) {
        List<string> strList = SFTools.MakeList(backpack);
        // Rejects the string, without touching Items, unless its entry count is a multiple of 19
        // plus one. For example, 96 entries (5 * 19 + 1) pass.
        if ((strList == null) || (((strList.Count - 1) % ITEM_ENTRIES) != 0))
            return false;

        List<Item> newItems = [];

        // Integer division drops the extra trailing entry, so 96 entries give 5 items.
        for (int nextPos = 0; nextPos < (strList.Count / ITEM_ENTRIES); nextPos++) {
            Item item = Item.parseItem(strList, ITEM_ENTRIES * nextPos);
            // A parsed item with position None marks an empty slot and is stored as null.
            if (item.Position != ItemType.None)
                newItems.Add(item);
            else
                newItems.Add(null);
        }

        bool changed = false;

        lock (itemsLock) {
            // When the server reports more slots than the array has, the array grows and keeps its
            // existing entries. Slots past the new item count keep their old values.
            if (newItems.Count > Items.Length) {
                Item[] currentItems = new Item[newItems.Count];
                Items.CopyTo(currentItems, 0);
                Items = currentItems;
            }

            // Only slots whose content differs are written, so an unchanged bag raises no
            // notification.
            foreach ((int index, Item newItem) in newItems.Index()) {
                if ((Items[index] == null) && (newItem == null))
                    continue;
                if ((Items[index] != null) && (newItem != null) && Items[index].Equals(newItem))
                    continue;
                Items[index] = newItem;
                changed = true;
            }
        }

        // Listeners are notified only when at least one slot actually changed.
        if (changed)
            Account.NotifyPropertyChanged(nameof(Bag));

        return changed;
    }

    /// <summary>
    /// Sells items that meet specified criteria based on the selected sell type.
    /// </summary>
    /// <remarks>Items that match the filtering and are considered allowed for sale are evaluated and sold
    /// in order of the specified sell type. Sales continue until either no more items are found or the bag is no longer
    /// full. Some items may be excluded from sale based on internal business rules.</remarks>
    /// <param name="sellType">The strategy used to determine which items are sold. Specifies whether to sell the least valuable, most
    /// valuable, or unused bottle items.</param>
    public void Sell(SellType sellType) {
        Func<(BagPosition BagPosition, Item Item), double> valueSelector;
        // The filter defaults to accepting every sellable item; only UnusedBottle narrows it.
        Func<(BagPosition BagPosition, Item Item), bool> filter = _ => true;

        switch (sellType) {
            case SellType.LeastValuable:
                // The cheapest item goes first, ordered by its current maximum profit.
                valueSelector = i => i.Item.getCurrentMaxProfit(Account);

                break;
            case SellType.MostValuable:
                // Negating the profit makes the ascending OrderBy put the most valuable item
                // first.
                valueSelector = i => -i.Item.getCurrentMaxProfit(Account);

                break;
            case SellType.UnusedBottle:
                // Only potions the account cannot use are candidates.
                filter = i => i.Item is Potion potion && !potion.IsUsefulFor(Account);
                valueSelector = i => i.Item.getCurrentMaxProfit(Account);

                break;
            default:
                // Used for the remaining sell types: items with the smallest boost for the account
                // are sold first, with no filter.
                valueSelector = i => IItemEvaluator.Instance.CheckItemBoost(Account, i.Item);

                break;
        }

        // Candidates come without the witch or toilet restrictions. The lazy query evaluates
        // GetSellableItems once, when the loop starts.
        foreach (BagPosition position in GetSellableItems(false, false)
                                       .Where(filter)
                                       .OrderBy(valueSelector)
                                       .Select(i => i.BagPosition)) {
            Sell(position);
            // The loop stops as soon as a slot beyond KeepFree is free. One candidate is always
            // sold first, even if the bag was not full.
            if (!IsFull) return;
        }
    }

    #region Equip

    /// <summary>
    /// Returns the positions of items in the bag that are more suitable for the specified equippable fighter than their
    /// currently equipped items.
    /// </summary>
    /// <remarks>An item is considered better if it can be equipped by the specified fighter, evaluates as
    /// more suitable than the currently equipped item, and provides a positive boost to the fighter's stats.</remarks>
    /// <param name="target">The equippable fighter for whom to evaluate potential item upgrades. Cannot be null.</param>
    /// <returns>An array of bag positions containing items that offer improved benefits for the specified fighter compared
    /// to their current equipment. The array will be empty if no such items are found.</returns>
    public BagPosition[] GetBetterItems(EquippableFighter target) {
        IItemEvaluator eval = IItemEvaluator.Instance;
        // An item qualifies only if the target can equip it, the evaluator rates it above the item
        // now in that slot, and its boost is positive.
        return GetItems<Item>(item => target.canEquipItem(item)
                                      && eval.IsUsefulFor(target, item, target.getItem(item.Position))
                                      && eval.CheckItemBoost(target, item) > 0)
              .Select(kvp => kvp.Position)
              .ToArray();
    }
    #endregion

    #region Sell
    public IEnumerable<(BagPosition BagPosition, Item Item)> GetSellableItems(bool forToilet = false,
        bool forWitch = false) {
        List<(BagPosition BagPosition, Item Item)> sellable = [];

        foreach ((BagPosition position, Item item) in GetItems<Item>(i => IsAllowedToSell(i, forToilet, forWitch))) {
            try {
                // With SellIgnoreBetter off, every allowed item is sellable without being
                // evaluated.
                if (!Account.Settings.SellIgnoreBetter) {
                    sellable.Add((position, item));
                    continue;
                }

                IItemEvaluator evaluator = IItemEvaluator.Instance;
                // The fighters are the account itself plus the three companions, but only when a
                // warrior companion exists and EquipCompanion is set.
                List<EquippableFighter> fighters = [Account];
                if (Account.CompanionWarrior != null && Account.Settings.EquipCompanion)
                    fighters.AddRange([Account.CompanionWarrior, Account.CompanionMage, Account.CompanionScout]);

                bool hasUsefullItem = false;
                foreach (EquippableFighter fighter in fighters) {
                    // A gem is kept if any socketed item a fighter wears gains at least
                    // EquipGemsReplaceMinDifference / 100; for example, a setting of 5 means 0.05.
                    if (item is Gem gem)
                        hasUsefullItem = fighter.getItems().Any(equipedItem => equipedItem is { HasSocket: true } &&
                                             evaluator.CheckGemBoost(fighter, equipedItem, gem) >=
                                             Account.Settings.EquipGemsReplaceMinDifference / 100d);
                    else if (item.Position != ItemType.None &&
                             fighter.canEquipItem(item) &&
                             evaluator.IsUsefulFor(fighter, item, fighter.getItem(item.Position)))
                        hasUsefullItem = evaluator.CheckItemBoost(fighter, item, ItemType.None, false) >=
                                         Account.Settings.MinItemBoostInPercent;

                    // hasUsefullItem is reassigned for each fighter, so breaking at the first true
                    // keeps a later fighter from resetting it.
                    if (hasUsefullItem) break;
                }

                if (!hasUsefullItem) sellable.Add((position, item));
            } catch (NullReferenceException) {
                // If the slot still holds an item, the exception propagates. If the slot has
                // emptied, the partial list is discarded and the whole scan restarts, returning
                // that fresh result.
                if (Items[position.RawIndex] != null) throw;
                return GetSellableItems(forToilet, forWitch);
            }
        }

        return sellable;
    }

    /// <summary>
    /// Determines whether the specified item is allowed to be sold under the current account's settings.
    /// </summary>
    /// <remarks>The method checks various attributes of the item, such as whether it is allowed for sale
    /// while being used by the account, its type, and whether it is marked as epic. Certain item types and conditions
    /// may prevent selling, depending on the account's configuration.</remarks>
    /// <param name="item">The item to evaluate for sale eligibility. Must not be null.</param>
    /// <param name="forToilet">true to indicate that the item is being sold for toilet purposes; otherwise, false.</param>
    /// <returns>true if the item can be sold under current settings; otherwise, false.</returns>
    public bool IsAllowedToSell(Item item, bool forToilet = false, bool forWitch = false) {
        // A witch sale requires that the witch accepts this item for the current sub-event.
        if (forWitch && !Account.Server.Witch.CanUseItem(item, Account.SubEvent)) return false;
        // Items that stink are never taken for the toilet.
        if (forToilet && item.Stinks) return false;
        if (item.isEpic && Account.Settings.SellIgnoreEpics) return false;

        // Potions and pet items are blocked for the toilet or by their own setting. Shards,
        // hourglasses, hearts of darkness and WheelOfFortuneV2 items are never sold.
        switch (item.Position) {
            case ItemType.Potion:
                if (Account.Settings.SellIgnoreBottles || forToilet) return false;

                break;
            case ItemType.PetItem:
                if (Account.Settings.SellIgnorePets || forToilet) return false;

                break;
            case ItemType.Shard
                :
            case ItemType.QuickSandGlass
                :
            case ItemType.HeartOfDarkness
                :
            case ItemType.WheelOfFortuneV2
                :
                return false;
        }

        if (item.Enchantment != Enchantment.None && Account.Settings.SellIgnoreEnchanted) return false;

        // Items that are not gems pass once the checks above succeed.
        if (item is not Gem gem) return true; // not a gem, so we can sell it

        // This legendary-gem rule applies even for the toilet, because it comes before the toilet
        // shortcut below.
        if (gem.GemType == GemType.Legendary && Account.Settings.SellIgnoreOnlyLegendaryGems) return false;

        // For the toilet, the remaining gem settings are ignored.
        if (forToilet) return true;
        if (Account.Settings.SellIgnoreGems) return false;
        // Gems of type All are blocked when SellIgnoreOnlyBlackGems is set.
        if (gem.GemType == GemType.All && Account.Settings.SellIgnoreOnlyBlackGems) return false;

        return true;
    }

    /// Sells an item if selling is enabled in the account settings.
    /// Determines the sell type based on account preferences and dispatches the sell operation.
    /// If selling is disabled in settings, no action is taken.
    public void Sell() {
        // Without the most-expensive setting, the cheapest item is sold.
        if (Account.Settings.SellItems) Sell(Account.Settings.SellMostExpensiveItem
                                                 ? SellType.MostValuable
                                                 : SellType.LeastValuable);
    }

    /// <summary>
    /// Sells the specified items from the inventory.
    /// </summary>
    /// <param name="item">An array of <see cref="Item"/> objects to be sold. Cannot be null or empty.</param>
    public void Sell(params Item[] item) =>
        Sell(item.Select(i => new BagPosition(Array.IndexOf(Items, i))).ToArray());
    /// <summary>
    /// Sells the specified items, performing both in-store sales and witch sales if applicable.
    /// </summary>
    /// <remarks>Items with valid positions are processed for shop sale first. If a witch sale is also
    /// possible, the items are then sold to the witch. Some items may not be eligible for both transactions.</remarks>
    /// <param name="positions">An array of <see cref="BagPosition"/> objects identifying the positions of the items to sell.</param>
    public void Sell(params BagPosition[] positions) {
        foreach (var position in positions) {
            // The slot is read once; an empty slot is skipped.
            Item item = Items[position.RawIndex]; //fastest solution
            if (item is null) continue;

            // The else pairs with the inner if. A successful dismantle finishes this slot, while a
            // failed one logs the warning and falls through to the witch or the shop. An item not
            // allowed to be dismantled skips the warning.
            if (Account.Blacksmith is {} && Account.Blacksmith.IsAllowedToDismantle(item))
                if (Account.Blacksmith.Dismantle(item, position)) continue;
            else
                Account.Log.Warn(string.Format(Resources.ItemDismantleNotPossibleShop,
                                                item.Position.ToLocalizedString()), LogSource.Shop);

            // The witch receives the item when she is available at the account's level and accepts
            // it; otherwise the shop sells the slot.
            if (Witch.IsWitchAvailable(Account.Level) && Account.Server.Witch.CanUseItem(item, Account.SubEvent)) {
                Account.Log.Info(string.Format(Resources.HexeStattLaden, position), LogSource.Shop);
                Witch.DropItem(Account, position);
            } else
                Account.CharmStore.Sell(position);
        }
    }

    /// <summary>
    /// Attempts to equip the item in the specified slot of the bag onto the current fighter.
    /// </summary>
    /// <param name="pos">The index of the slot in the bag containing the item to equip.</param>
    public Response Equip(BagPosition pos) =>
        Account.Send(new EquipCommand(pos, Items[pos.RawIndex]));
    #endregion
    /// <summary>
    /// Each item is paired with its index before filtering, so positions stay real slot numbers.
    /// Entries that are not of type T, and empty slots, are dropped before the predicate, so the
    /// predicate never receives null.
    /// </summary>
    public IEnumerable<(BagPosition Position, T Item)> GetItems<T>(Predicate<T> predicate) where T : Item =>
        Items.Select((item, index) => new {
                             Position = new BagPosition(index),
                             Item = item as T
                         })
             .Where(kv => kv.Item != null && predicate(kv.Item))
             .Select(kv => new {
                         kv.Position,
                         kv.Item
                     }).Select(kv => (kv.Position, kv.Item));

    /// <summary>
    /// Returns every item of type T with its slot.
    /// </summary>
    public IEnumerable<(BagPosition Position, T Item)> GetItems<T>() where T : Item =>
        GetItems<T>(p => true);
    #endregion Methods
}

/// <summary>
/// Wraps a zero-based slot index into Items.
/// </summary>
public readonly struct BagPosition(int rawIndex) {
    public int RawIndex { get; } = rawIndex;

    /// <summary>
    /// Shown one-based: RawIndex 0 prints as bag slot 1.
    /// </summary>
    public override string ToString() => $"bag slot {RawIndex + 1}";
}
