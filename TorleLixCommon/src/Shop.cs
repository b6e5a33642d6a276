/*
 * Holds a shop's six offered items and buys from and sells to the server through the account.
 * UpdateShopData fills the slots from server records, 19 values per item, and raises
 * OnOfferChanged. Buy is the single purchase path: it frees bag space, guards the slot with the
 * item's buyDesire flag, and sends the command. BuyBetterItems, BuyEgg and BuyDungeonKey choose
 * slots and call Buy. When gold is short, the last two hand themselves to the money saver as a
 * callback to retry later.
 */
using System.Diagnostics;

namespace TorleLix.Common;

public abstract class Shop : GameElement
{

    public abstract string EggName { get; }

    /// <summary>
    /// Out-of-range indexes throw; slots can hold null.
    /// </summary>
    public Item this[ShopPosition index] => Items[index.RawIndex];

    private Item[] Items { get; } = new Item[6];

    public event EventHandler OnOfferChanged;

    /// <summary>
    /// Returns tuples with shop position, item and the profit calculated by the item evaluator
    /// </summary>
    /// <param name="target">Fighter for which the item evaluator is used to calculate the profit</param>
    /// <returns>Tuples with shop position, item and profit, ordered by descending profit</returns>
    public (ShopPosition pos, Item item, double profit)[] GetBetterItems(EquippableFighter target)
    {
	    var itemEvaluator = IItemEvaluator.Instance;
        // Every slot is scored, including empty ones, and only items with positive profit that the
        // evaluator deems useful are kept, best first.
        return Items
	        .Select((item, i) => (new ShopPosition(i) ,item, itemEvaluator.CheckItemBoost(target, item)))
	        .Where(t => itemEvaluator.IsUsefulFor(target, this[t.Item1]) && t.Item3 > 0)
	        .OrderByDescending(t => t.Item3)
	        .ToArray();
    }

    public (ShopPosition? pos, Item item, double profit) GetMostWanted(EquippableFighter target)
    {
	    // With no candidate, returns (null, null, -100), which stops BuyBetterItems.
	    return GetBetterItems(target)
		    .Select(a => ((ShopPosition?) a.pos, a.item, a.profit))
		    .FirstOrDefault((null, null, -100));
    }
    
    protected Shop(Account acc, List<string> data) : base("Shop", acc)
    {
        if(data != null)
	        UpdateShopData(data);
    }

    /// <returns>The position in the inventory where the item was bought if successful</returns>
    /// <exception cref="BagIsFullException"></exception>
    public BagPosition? Buy(ShopPosition shopPos, bool expectMushrooms = true)
    {
	    // The flag marks a purchase of this slot already in progress, so a second call for the
	    // same slot returns null instead of buying twice.
	    if (this[shopPos].buyDesire)
	    {
		    Account.Log.writeLog(string.Format(Properties.Resources.ItemBuyPlannedAlready, shopPos), LogWeight.Info, LogSource.Shop);
		    return null;
	    }

	    this[shopPos].buyDesire = true;

	    // A full bag is first emptied by using bottles, equipping and selling, and then checked
	    // again. The flag is cleared before throwing so the slot can be bought later.
	    if (Account.Bag.IsFull)
	    {
		    //Inventory voll
		    Account.Taskers.Bottle.DoUseBottles(false);
		    Account.Taskers.Item.DoEquipping(false);
		    Account.Bag.Sell();
	    }

	    if (Account.Bag.IsFull)
	    {
		    this[shopPos].buyDesire = false;
		    throw new BagIsFullException();
	    }

	    // The bag was just found not full, so a free slot exists.
	    var inventoryPos = Account.Bag.FreeSlot!.Value;

	    Account.Log.writeLog(string.Format(Properties.Resources.kaufen, shopPos), LogWeight.Info, LogSource.Shop);
	    if (Log.GlobDeb)
		    Account.Log.writeLog($"Item Buy call stack {new StackTrace()}", LogWeight.Trace, LogSource.Shop);
	    // Kept so that, after the send, the slot can be compared with the item that was actually
	    // bought.
	    var itemCopy = this[shopPos];
	    if (!expectMushrooms && itemCopy.MushroomPrice > 0)
	    {
		    this[shopPos].buyDesire = false;
		    Account.Log.writeLog(string.Format(Properties.Resources.ItemBuyShroomCanceled, itemCopy.MushroomPrice), LogWeight.Debug, LogSource.Mushrooms);
		    return null;
	    }

	    var rv = Account.Send(new BuyShopCommand(IsWeaponStore, shopPos, inventoryPos));
	    //if data has changed by the type of this operation (update event is triggered and all) reset buy desire flag on the new item object, because this one stays the same
	    if (object.Equals(this[shopPos], itemCopy))
		    this[shopPos].buyDesire = false;
	    if (rv.IsError)
	    {
		    Account.Log.writeLog(rv.ErrorString, LogWeight.Warn, LogSource.Shop);
		    return null;
	    }

	    if (itemCopy.MushroomPrice > 0)
	    {
		    Account.Log.writeLog(string.Format(Properties.Resources.ItemBoughtWithMush, itemCopy.MushroomPrice), LogWeight.Info, LogSource.Mushrooms);
	    }
	    return inventoryPos;
    }

    public void Sell(BagPosition itemPosInInv)
    {
	    if (Account.Bag[itemPosInInv] != null)
	    {
		    //Only sell when there is really an item
		    var profit = Account.Bag[itemPosInInv].getCurrentMaxProfit(Account);
		    // The profit is read before the send because the item leaves the bag once it is sold.
		    var sold = !Account.Send(new SellCommand(itemPosInInv, true)).IsError;
		    if (sold)
		    {
			    Account.Log.writeLog(string.Format(Properties.Resources.verkaufen,
				    itemPosInInv, profit), LogWeight.Info, LogSource.Shop);
		    }
	    }
    }

    public void UpdateShopData(List<string> data)
    {
	    var storeName = IsWeaponStore ? "Weapon Store" : "Charm Store";
	    for (int i = 0; i < 6; i++)
	    {
		    //Erstelle einen neuen Gegenstand mit der in der Schleife relevanten Information
		    Item? neuitem = TorleLix.Common.Item.parseItem(data, i * TorleLix.Common.Item.PARSE_LEN);
		    // Only changed slots get a new object, so unchanged items keep theirs along with their
		    // buyDesire flag. The change is logged only when an existing item is replaced, not
		    // when a slot is first filled.
		    if (!Equals(Items[i], neuitem))
		    {
			    if(Items[i]!=null )
				    Account.Log.writeLog($"Within {storeName} the item at position {i+1} changed", LogWeight.Debug, LogSource.Shop);
			    Items[i] = neuitem;
		    }
	    }
	    // Raised after every update, even when nothing changed.
	    BaseProgram.InvokeEvent(OnOfferChanged, this, EventArgs.Empty);
    }
    
    public bool IsWeaponStore => this is WeaponStore;

    /// <summary>
    /// Lets the player browse the shop
    /// </summary>
    public void Browse()
    {
        Account.Log.writeLog(Properties.Resources.LadenBlaettern, LogWeight.Info, LogSource.Shop);
        if (Account.Send(new BrowseShopCommand(IsWeaponStore)).IsError)
	        return;
        Account.Log.writeLog(string.Format(Properties.Resources.ShopBrowsed, ToString()), LogWeight.Info, LogSource.Mushrooms);
        if(!IsWeaponStore)
        {
            // Useful bottles are bought only after browsing the charm store.
            Account.Taskers.Bottle.BuyUsefulBottles(false);
        }
    }

    public void BuyBetterItems(EquippableFighter target)
    {
        var (pos, item, profit) = GetMostWanted(target);
        // Asks for the best item again after each purchase, because buying changes the offer and
        // the bag. A full bag or a purchase that failed ends the loop, as the offer then stays the
        // same.
        while (pos != null && profit >= Account.Settings.MinItemBoughtBoostInPercent)
        {
            try
            {
                if (Buy(pos.Value) == null)
                    break;
            }
            catch (BagIsFullException)
            {
                break;
            }
            (pos, item, profit) = GetMostWanted(target);
        }
    }

	/// <summary>
	/// Buys an egg in the charm store.
	/// </summary>
	public void BuyEgg()
	{
		// With no egg, FirstOrDefault yields a default tuple whose item is null, which ends the
		// method.
		var eggWithPos = GetItems(item => item is PetItem {IsEgg: true}).FirstOrDefault();
		var eggPos = eggWithPos.Item1;
		var egg = eggWithPos.Item2;
		
		if (egg == null)
			return;

		if (Account.Bag.IsFull)
			Account.Bag.Sell();

		if (Account.EffectiveGold < 25)
		{
			// Passing BuyEgg as the callback lets the money saver retry the purchase once enough
			// gold is saved.
			Account.Taskers.MoneySaver.saveMoney(25, BuyEgg, Account, "Egg", string.Format(Properties.Resources.SaveMoneyBuyEgg, 25, EggName));
			return;
		}

		try
		{
			if (Buy(eggPos).HasValue)
				Account.Log.writeLog(string.Format(Properties.Resources.EggBought, EggName), LogWeight.Info, LogSource.Shop);
		}
		catch (BagIsFullException)
		{
			Account.Log.writeLog(string.Format(Properties.Resources.inventarVollEgg, EggName), LogWeight.Warn, LogSource.Shop);
		}
		catch (InvalidOperationException)
		{
		}
	}

	public IEnumerable<(ShopPosition, Item)> GetItems(ItemType pos)
	{
		// The null check covers empty slots.
		return GetItems(item => item?.Position == pos);
	}

	public IEnumerable<(ShopPosition, Item)> GetItems(Func<Item, bool> selector)
	{
		return Items.Select((item, index) => (new ShopPosition(index), item)).Where(kv => selector(kv.item));
	}

	/// <summary>
	/// Buys a dungeon key in the weapon store.
	/// </summary>
	public void BuyDungeonKey()
	{
		if (!GetItems(ItemType.Dungeonkey).Any())
			return;

		if (Account.Bag.IsFull)
			Account.Bag.Sell();
		if (Account.Bag.IsFull)
		{
			Account.Log.writeLog(Properties.Resources.inventarVollDungeonKey, LogWeight.Warn, LogSource.Shop);
			return;
		}

		// Gold is checked once, before the loop, and then every key slot on offer is bought.
		if (Account.EffectiveGold >= 2500)
		{
			try
			{
				foreach (var (pos,_) in GetItems(ItemType.Dungeonkey))
				{
					if (Buy(pos).HasValue)
					{
						Account.Log.writeLog(Properties.Resources.DungeonKeyBuy, LogWeight.Info, LogSource.Shop);
					}
				}
			}
			catch (BagIsFullException)
			{
				Account.Log.writeLog(Properties.Resources.inventarVollDungeonKey, LogWeight.Warn, LogSource.Shop);
			}

		}
		else
		{
			// Retries through BuyDungeonKey once the money saver has 2500 gold.
			Account.Taskers.MoneySaver.saveMoney(2500, BuyDungeonKey, Account, "Dungeon Key", string.Format(Properties.Resources.SaveMoneyBuyKey, 2500));
		}
	}
}

public readonly struct ShopPosition(int rawIndex)
{
    /// <summary>
    /// Zero-based; ToString shows it one-based, so index 0 prints as "shop slot 1".
    /// </summary>
    public int RawIndex { get; } = rawIndex;

    public override string ToString()
    {
	    return $"shop slot {RawIndex+1}";
    }

}
