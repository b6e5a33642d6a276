/*
 * One underworld resource waiting in its store: the amount read last, the store size and the
 * production per hour, from which CurrentInStore reckons the amount now. Gather collects it.
 */
namespace TorleLix.Common;

public class UnderworldResource(Underworld underworld, UnderworldItemType itemType)
{
    public UnderworldItemType ItemType { get; } = itemType;

    public long InStore { get; internal set; }

    public long MaxInStore { get; internal set; }

    public long PerHour { get; internal set; }

    /// <summary>
    /// The amount read last plus the production since then, at most the store size.
    /// </summary>
    public long CurrentInStore
    {
        get
        {
            var hours = Math.Max(0, (DateTime.Now - underworld.StoreTime).TotalHours);
            return Math.Min(MaxInStore, InStore + (long)(hours * PerHour));
        }
    }

    public void Gather()
    {
        var account = underworld.Account;
        var amount = CurrentInStore;
        var response = account.SendRaw("UnderworldGather", ((int)ItemType).ToString());
        if (response.IsError)
        {
            account.Log.writeLog($"Could not gather underworld {ItemType}: {response.ErrorString}", LogWeight.Warn, LogSource.Core);
            return;
        }

        account.Log.writeLog($"Gathered {amount.Pretty()} {ItemType} in the underworld", LogWeight.Info, LogSource.Core);
    }
}
