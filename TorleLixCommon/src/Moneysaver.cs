/*
 * Holds pending purchases as Moneysaving entries, each with an amount and a callback that carries
 * out the purchase. saveMoney adds entries only when saving is enabled and refuses one that equals
 * an entry already held. saveMoneyForUserRequest always puts its entry first. SpendMoney later
 * runs and removes the entries that gold can now cover.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using TorleLix.Properties;

namespace TorleLix.Common
{
  public class MoneySaverTasker(Account a) : Tasker(a)
  {
    protected override LogSource LogSource { get { return LogSource.Core; } }
    private readonly List<Moneysaving> _moneySavers = new();
    public int SavingsCount => _moneySavers.Count;
    public double SavingsAmount => _moneySavers.Select(t => t.Amount).Sum();
    public string Savings => string.Join('\n', _moneySavers.Where(t => !string.IsNullOrEmpty(t.Description)).Select(t => t.Description));

    /// <summary>
    /// Timed entries whose time has passed are handled first, then untimed entries in list order;
    /// both loops iterate a copy, so removing entries inside them is allowed. An entry runs only if
    /// gold minus its amount stays strictly above MinGold. With 1000 gold and MinGold 200, an
    /// amount of 799 runs and 800 waits.
    /// </summary>
    public void SpendMoney()
    {
      foreach (var target in _moneySavers.Where(t => t.TargetTime != default && t.TargetTime < DateTime.Now).ToList())
      {
        if (RefAccount.Gold - target.Amount > Settings.MinGold)
        {
          target.Callback();
          _moneySavers.Remove(target);
        }
      }

      foreach (var target in _moneySavers.Where(t => t.TargetTime == default).ToList())
      {
        if (RefAccount.Gold - target.Amount > Settings.MinGold)
        {
          target.Callback();
          _moneySavers.Remove(target);
        }
      }
    }

    public void Reset()
    {
      _moneySavers.Clear();
    }

    /// <summary>
    /// Saving the money for inventory items, fights, and dungeon entries.
    /// </summary>
    public bool saveMoney(double amount, Action callback, object source, object target, string description)
    {
      // Returns false without storing anything when saving is off or the amount is zero or
      // negative.
      if (!Settings.SaveMoney || amount <= 0)
        return false;

      var moneysaving = new Moneysaving(amount, callback, source, target, description, default); //using default so moneysaving comparison isn't disrupted by differences in millisecond counts (would prevent same DateTime)

      // Contains uses Moneysaving.Equals, which ignores description and callback. A second request
      // for the same source, target and amount is dropped and returns false.
      if (_moneySavers.Contains(moneysaving))
        return false;

      _moneySavers.Add(moneysaving);
      Log.writeLog(
        $"{String.Format(Resources.saveMoney, amount, Math.Max(RefAccount.EffectiveGold, 0))} ({RefAccount.EffectiveGold}){Environment.NewLine}{description}",
        LogWeight.Info, LogSource.Equipment);
      return true;
    }

    /// <summary>
    /// Saving the money to check if the user request can still be affored
    /// </summary>
    public void saveMoneyForUserRequest(double amount, Action callback, string description)
    {
      // Skips both the SaveMoney switch and the duplicate check, and inserts at index 0 so this
      // entry is tried before earlier untimed entries.
      _moneySavers.Insert(0, new Moneysaving(amount, callback, null, null, description, default));
    }
  }
  
  public sealed class Moneysaving
  {
#nullable enable
    public Moneysaving(double amount, Action callback, object? source, object? target, string description = "", DateTime targetTime = default)
    {
      Amount = amount;
      Callback = callback;
      Description = description;
      TargetTime = targetTime;
      Source = source;
      Target = target;
    }
#nullable disable

    public double Amount { get; private set; }
    public Action Callback { get; private set; }
    public string Description { get; private set; }
    public DateTime TargetTime { get; private set; }
    public object Source { get; private set; }
    public object Target { get; private set; }

    /// <summary>
    /// Two entries are equal when Source and Target are the same references and Amount and
    /// TargetTime match.
    /// </summary>
    public override bool Equals(object obj)
    {
      if (base.Equals(obj)) return true;
      if (obj is not Moneysaving other) return false;
      if (this.Source != other.Source) return false;
      if (this.Target != other.Target) return false;
      if (this.Amount != other.Amount) return false;
      if (this.TargetTime != other.TargetTime) return false;
      return true;
    }

    public override int GetHashCode()
    {
      // Combines the same four fields that Equals compares, so equal entries produce equal hashes.
      return (((391 + Source.GetHashCode()) * 23
                    + Target.GetHashCode()) * 23
                   + Amount.GetHashCode()) * 23
                  + TargetTime.GetHashCode();
    }
  }
}
