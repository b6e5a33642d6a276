/*
 * Tracks the smith's remaining free dismantles and a persisted per-day count of dismantled items
 * that had a sell price. It decides whether an item may be dismantled and sends the dismantle
 * command.
 */
using TorleLix.Common;
using TorleLix.Utilities;
using System.Linq;

namespace TorleLix.Common;

public class Blacksmith : GameElement
{
    /// <summary>
    /// The day the stored count belongs to, compared with DateTime.Today to detect a new day.
    /// </summary>
    private DateTime ValueDismantledSet;
    private int nValueDismantledToday;
    public int ValueDismantledToday
    {
        get
        {
            // On the first read of a new day, the count resets to 0 and is written back to the
            // database before it is returned.
            if (ValueDismantledSet < DateTime.Today)
            {
                nValueDismantledToday = 0;
                var db = ISqliteDao.Instance;
                db.SetDismantledItemCount(Account.Server.Url, Account.Name, DateTime.Today, 0);
                db.Flush();
                ValueDismantledSet = DateTime.Today;
            }

            return nValueDismantledToday;
        }

        private set
        {
            var db = ISqliteDao.Instance;
            // Every change is written and flushed to the database at once, always under today's
            // date.
            db.SetDismantledItemCount(Account.Server.Url, Account.Name,  DateTime.Today, value);
            db.Flush();
            nValueDismantledToday = value;
        }
    }

    public int DismantleLeft { get; private set; }
    public bool DismantleAllowed => Account.Level >= 90 && DismantleLeft > 0  && Account.PetCollection.TotalNumberOfCollectedPets > 0 && Account.Settings.BlackSmithDismantle;
    public int Arcane { get; set; }

    public int Metal { get; set; }
    public DateTime LastSpend { get; private set; }

    public Blacksmith(Account acc)
        : base("Blacksmith", acc)
    {
        // The setter stores the loaded count under today's date, while ValueDismantledSet keeps
        // the loaded date. For a load of (yesterday, 7), today holds 7 until the first read, which
        // resets it to 0.
        var stored = ISqliteDao.Instance.GetDismantledItemCount(acc.Server.Url, acc.Name);
        ValueDismantledSet = stored.Item1;
        ValueDismantledToday = stored.Item2;
    }

    public void update(string smith)
    {
        // Expects at least two values: the number of dismantles left and a server timestamp that
        // is converted to local time.
        var values = SFTools.MakeList(smith).
            Select(value => SFTools.ConvertToInt64(value)).ToArray();

        DismantleLeft = (int)values[0];
        LastSpend = Account.Server.GetLocalTime(values[1]);
    }

    public bool IsAllowedToDismantle(Item pItem)
    {
        // The item is refused when the general conditions of DismantleAllowed fail or the item
        // cannot be equipped.
        if (!DismantleAllowed || !pItem.CanEqip)
        {
            return false;
        }

        if (pItem is Weapon weapon)
        {
            // Always keep some for free for mages and scouts just in case it's their weapon
            if (weapon.Class == ClassType.Scout || weapon.Class == ClassType.Mage)
            {
                // For scout and mage weapons at least two dismantles must remain, so one is always
                // kept in reserve.
                if (DismantleLeft < 2)
                {
                    return false;
                }
            }
        }

        // Always allow items with no realistic sell value, otherwise do not allow more than the "max value per day"
        return pItem.SellPrice == 0 || ValueDismantledToday < Account.Settings.BlackSmithDismantleMaxValueItems;
    }
    /// <summary>
    /// Checks only the remaining count; callers are expected to call IsAllowedToDismantle first. A
    /// success does not lower DismantleLeft here.
    /// </summary>
    public bool Dismantle(Item pItem, BagPosition pos)
    {
        if (DismantleLeft <= 0)
        {
            return false;
        }

        Account.Log.writeLog(string.Format(Properties.Resources.ItemDismantle, pItem.Position.ToLocalizedString(), pItem.getCurrentMaxProfit(Account)), LogWeight.Info, LogSource.Shop);

        var response = Account.Send(new BlacksmithCommand(BlacksmithCommandType.Disenchant, pos));
        if (response.IsError)
        {
            Account.Log.writeLog(string.Format(Properties.Resources.ItemDismantleError, response.ErrorString)
                                                     + Environment.NewLine
                                                     + "Debug: Pos:" + pItem?.Position
                                                     + ", spec.:" + pItem?.Identifier
                                                     + ", Free:" + DismantleLeft, LogWeight.Error, LogSource.Shop);
            if (response.ErrorType == ResponseType.ERR_NO_MORE_DISMANTLE_TODAY)
            {
                // Setting this to zero makes DismantleAllowed false, which stops the loop in
                // BlacksmithTasker.
                DismantleLeft = 0;
            }
            return false;
        }

        // Only items with a sell price count toward the daily value limit.
        if (pItem.SellPrice > 0)
        {
            ValueDismantledToday++;
        }
        return true;
    }
}
