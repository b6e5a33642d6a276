/*
 * Extension methods give each Mount a speed, a localized name and a gold and mushroom price. Lease
 * checks mushrooms, then gold, and only then sends the lease command. When gold is short, it can
 * register a money-saving entry whose callback repeats the lease while ignoring the gold minimum.
 */
#nullable enable

using System;
using LogSource = TorleLix.Common.LogSource;
using Resources = TorleLix.Properties.Resources;

namespace TorleLix.Common
{
  public static class MountTypeExtension
  {
    /// <summary>
    /// Cow 10, Horse 20, Tiger 30, Dragon 50. Any other value makes the switch expression throw.
    /// </summary>
    public static int Speed(this Mount type)
    {
      return type switch
      {
        Mount.Cow => 10,
        Mount.Horse => 20,
        Mount.Tiger => 30,
        Mount.Dragon => 50,
      };
    }

    public static string LocalizedString(this Mount type)
    {
      return type switch
      {
        Mount.Cow => Resources.Kuh,
        Mount.Horse => Resources.Pferd,
        Mount.Tiger => Resources.Tiger,
        Mount.Dragon => Resources.Drache,
      };
    }

    /// <summary>
    /// The pair is gold price first, mushroom price second. A zero in either part means that
    /// currency is not checked.
    /// </summary>
    public static (double GoldPrice, int MushroomPrice) Price(this Mount type) => type switch
    {
      //  mount GForHof MForHoF  Price
      Mount.Cow   => (       1,        0 ),
      Mount.Horse => (       5,        0 ),
      Mount.Tiger => (      10,        1 ),
      Mount.Dragon=> (       0,       25 ),
    };
    
    public static BuyMountError Lease(this Mount mountType, Account acc, bool ignoreMinGold = false, bool ignoreMinMushrooms = false)
    {
      var (goldPrice, mushroomsPrice) = mountType.Price();

      // Without ignoreMinMushrooms the price must fit within mushrooms minus MinMushrooms. With 30
      // mushrooms and a minimum of 10, the Dragon's 25 exceeds 20 and fails; when ignoring the
      // minimum, 25 fits within 30.
      if (mushroomsPrice > 0 && mushroomsPrice > (ignoreMinMushrooms ? acc.Mushrooms : acc.Mushrooms - acc.Settings.MinMushrooms))
      {
        acc.Log.writeLog(string.Format(Resources.MountError, Resources.MountCauseMush), LogWeight.Warn, LogSource.Tavern);
        return BuyMountError.NotEnoughMushrooms;
      }

      // Compares the price with EffectiveGold, or with raw Gold when ignoreMinGold is set.
      if (goldPrice > (ignoreMinGold ? acc.Gold : acc.EffectiveGold) && goldPrice > 0)
      {
        if (!acc.Settings.ExcludeMountFromSave)
        {
          acc.Log.writeLog(String.Format(Resources.ItemsCurrentlySavedFor, acc.SavingsCount),
            LogWeight.Warn, LogSource.Tavern);
          // The callback repeats the lease with ignoreMinGold set, since SpendMoney has already
          // checked the gold reserve. The account and mount type act as source and target, so
          // repeated calls for the same mount and price are stored once.
          acc.Taskers.MoneySaver.saveMoney(goldPrice, () => Lease(mountType, acc, true, ignoreMinMushrooms), acc,
            mountType, String.Format(Resources.SaveMoneyLeaseMount, goldPrice));
        }

        acc.Log.writeLog(string.Format(Resources.MountError, Resources.MountCauseGold), LogWeight.Warn,
          LogSource.Tavern);
        return BuyMountError.NotEnoughGold;
      }

      // Leases only when there is no mount or the current one is not faster, so it renews or
      // upgrades. A faster current mount, like a failed command, ends in Other.
      if (acc.Mount == null || acc.Mount.Value.Speed() <= mountType.Speed())
      {
        acc.Log.writeLog(Resources.mountVerlaengern, LogWeight.Info, LogSource.Tavern);
        Response response = acc.Send(new LeaseMountCommand(mountType));
        if (!response.IsError)
        {
          if (mushroomsPrice > 0)
            acc.Log.writeLog(string.Format(Resources.MountBoughtMush, mushroomsPrice),
              LogWeight.Info, LogSource.Mushrooms);

          return BuyMountError.None;
        }
        acc.Log.writeLog("Error while buying mount: " + response.ErrorString, LogWeight.Warn, LogSource.Tavern);
      }

      return BuyMountError.Other;
    }
  }
}
