/*
 * Rents the configured mount when the account's mount rental has less than a day left. doMount
 * first checks MountNeeded. It then leases and, if enabled, steps down to cheaper mounts while
 * mushrooms fall short. Every attempt records its time, which blocks new attempts for six hours.
 */
#nullable enable

using System;

namespace TorleLix.Common
{
  public class MountTasker : Tasker
  {
    public MountTasker(Account a) : base(a) { }

    protected override LogSource LogSource
    {
      get { return LogSource.Tavern; }
    }

    public void doMount()
    {
      if (!MountNeeded()) return;

      Mount? currentTryMount = Settings.Mount;
      if (currentTryMount == null)
      {
        // With no mount configured, falls back to Cow and logs the choice as an error.
        currentTryMount = Mount.Cow;
        RefAccount.Log.writeLog("You have no mount chosen, but activated buying, going to buy cheapest mount!",
          LogWeight.Error, LogSource.Tavern);
      }

      while (currentTryMount != null)
      {
        // ExcludeMountFromSave is passed as ignoreMinGold and ExcludeMountFromSaveMushrooms as
        // ignoreMinMushrooms.
        var buyResult = ((Mount)currentTryMount).Lease(RefAccount, Settings.ExcludeMountFromSave, Settings.ExcludeMountFromSaveMushrooms);
        if (RefAccount.Settings.BuyLowerMountWhenMushroomsTooLow && buyResult == BuyMountError.NotEnoughMushrooms)
          currentTryMount = Enum.IsDefined(typeof(Mount), (int)currentTryMount - 1) ? (Mount)currentTryMount - 1 : null;
        else
          break;
      }

      // Recorded whatever the lease result was.
      lastMountTry = DateTime.Now;
    }
    
    private bool MountNeeded()
    {
      if (!Settings.BuyMount || !RefAccount.Initialised)
        return false;

      // A day or more of rental left means no lease is needed.
      if ((RefAccount.MountEnd - DateTime.Now).TotalDays >= 1)
        return false;
      
      // MinValue means no attempt yet; otherwise attempts are at least six hours apart.
      if (lastMountTry != DateTime.MinValue)
        if ((DateTime.Now - lastMountTry).TotalHours < 6)
          return false;

      // With no configured mount the desired speed is 10, the Cow's speed. A current mount faster
      // than the desired one is kept.
      var desiredSpeed = Settings.Mount == null ? 10 : Settings.Mount.Value.Speed();

      if (RefAccount.Mount != null)
        if (RefAccount.Mount.Value.Speed() > desiredSpeed)
          return false;

      return true;
    }

    private DateTime lastMountTry = DateTime.MinValue;
  }
}
