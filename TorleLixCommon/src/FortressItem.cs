/*
 * Tracks one fortress resource: its saved amount and limits, the amount waiting in the producing
 * store, and the hourly rate. CurrentInStore extrapolates the store from the last resource
 * timestamp using server-adjusted time, FinishDate derives when the store fills, and Gather sends
 * the collect command and logs the amount taken.
 */
using System;
using System.Resources;

namespace TorleLix.Common
{
    public class FortressItem
    {
        static private readonly ResourceManager rm = TorleLix.Properties.Resources.ResourceManager;

        public Fortress Fortress { get; set; }
        public FortressItemType ItemType { get; set; }
        public long Saved { get; set; }
        public long MaxSave { get; set; }
        public long MaxSaveNext { get; set; }

        public long InStore { get; set; }
        public long MaxInStore { get; set; }
        public int PerHour { get; set; }

        public double CurrentInStore
        {
            get
            {
                // Hours elapsed since the fortress's resource timestamp plus 3 seconds, measured
                // on server time, with a negative value clamped to 0. Example: InStore 100 and
                // PerHour 60, 1,803 seconds after the timestamp, give 0.5 hours and 130, capped at
                // MaxInStore.
                double timediff = ((double)SFTools.TimeReturnDateUtcToUnix(System.DateTime.Now.Subtract(this.Fortress.Account.Server.TimeDiff))
                    - (this.Fortress.RessourceTimeStamp + 3)) / 3600;
                if (timediff < 0)
                    timediff = 0;
                double current = this.InStore + (timediff * this.PerHour);
                if (current > this.MaxInStore)
                    current = this.MaxInStore;
                return current;
            }
        }

        public System.TimeSpan FinishDate
        {
            get
            {
                // A store that produces nothing never fills.
                if (this.PerHour == 0)
                    return TimeSpan.MaxValue;
                double remaining = this.MaxInStore - this.CurrentInStore;
                if (remaining < 0)
                    remaining = 0;
                // This is the rate per second, so the remaining space divided by it gives the
                // seconds until the store is full, which are then shifted by the server time
                // difference.
                double rate = this.PerHour / 60d / 60d;
                return TimeSpan.FromSeconds(remaining / rate).Subtract(this.Fortress.Account.Server.TimeDiff);
            }
        }

        public FortressItem(FortressItemType type, Fortress fort)
        {
            this.ItemType = type;
            this.Fortress = fort;
        }

        public void Gather()
        {
            // Experience has no storage limit here; for other items a full store logs a warning
            // and sends nothing.
            if (Saved >= MaxSave && ItemType != FortressItemType.Experience)
            {
                this.Fortress.Account.Log.writeLog(String.Format(TorleLix.Properties.Resources.FortressStorageFull, rm.GetString("Fortress" + this.ItemType.ToString())), LogWeight.Warn, LogSource.Fortress);
                return;
            }

            Int32 gathered = (Int32)CurrentInStore;

            // The logged amount is the truncated store content, capped to the free space except
            // for experience: Saved 900, MaxSave 1000 and 250 in store logs 100.
            Int64 amount = ItemType == FortressItemType.Experience ? gathered : (gathered > (MaxSave - Saved) ? (MaxSave - Saved) : gathered);

            this.Fortress.Account.Send(new FortressGatherCommand(ItemType));

            String format = rm.GetString("Gathered" + this.ItemType.ToString());

            this.Fortress.Account.Log.writeLog(String.Format(format, amount.Pretty()), LogWeight.Info, LogSource.Fortress);
        }

        public static Int32 getIntFromEnum(FortressItemType type)
        {
            // Wood, stone and experience map to 1, 2 and 3; other types give 0.
            switch (type)
            {
                case FortressItemType.Wood:
                    return 1;

                case FortressItemType.Stone:
                    return 2;

                case FortressItemType.Experience:
                    return 3;

                default:
                    return 0;
            }
        }
    }
}
