/*
 * Keeps the account's mail as one page per MailType. updateMessageList and updateCombatLog parse
 * server list strings into Mail objects, replace their own page, then rebuild AllMails from every
 * page, recount unread mail and raise the count-changed event when the total moves. Sending and
 * deleting go through account commands or Mail.delete and then call the public update, which
 * pauses and sends a poll command. Reward mails are parsed into a separate list and claimed by
 * claimRewards.
 * GetPossibleCounterattacks uses the saved (marked) state of combat logs to decide which logs to
 * unmark and which to mark.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TorleLix.Properties;
using System.Threading;
using System.IO;
using System.Threading.Tasks;

namespace TorleLix.Common
{
  public class MailBox : GameElement
  {
    /// <summary>
    /// The same list instance is cleared and refilled by the private update, so a caller holding
    /// this reference sees each rebuild.
    /// </summary>
    public List<Mail> AllMails { get; private set; } = new List<Mail>();

    /// <summary>
    /// Cleared and refilled by updateRewardMails, so it only reflects the most recent reward
    /// string.
    /// </summary>
    public List<ClaimableMail> AllRewardMails { get; private set; } = new List<ClaimableMail>();

    public event EventHandler<GenericEventArgs<int>>? OnMailCountChanged;

    public MailBox(Account acc) : base("MailBox", acc) { }

    /// <summary>
    /// Set by the private update to AllMails.Count and reported in OnMailCountChanged.
    /// </summary>
    public int MailCount { get; set; }
    /// <summary>
    /// Only the page of the parsed type is replaced, so a message-list update keeps the last
    /// combat-log page and the reverse.
    /// </summary>
    private readonly Dictionary<MailType, List<Mail>> _mailPages = [];
    private int _unreadMessages;
    public int UnreadMessages
    {
      get => _unreadMessages;
      // Raises the account's property notification only when the value really changes.
      set
      {
        if (_unreadMessages == value)
          return;
        
        _unreadMessages = value;
        Account.NotifyPropertyChanged(nameof(UnreadMessages));
      }
    }

    /// <summary>
    /// Copies the matching mails into a new list before wrapping it, so the result is a snapshot
    /// that later rebuilds of AllMails do not change.
    /// </summary>
    public IEnumerable<Mail> getMails()
    {
      List<Mail> t = new();
      t.AddRange(this.AllMails.Where(m => m.Receiver.Equals(this.Account)));
      return new ReadOnlyCollection<Mail>(t);
    }
    public IEnumerable<Mail> getSentMails()
    {
      List<Mail> t = new();
      t.AddRange(this.AllMails.Where(m => m.Sender.Equals(this.Account)));
      return new ReadOnlyCollection<Mail>(t);
    }
    public bool send(Player receiver, String subject, String message)
    {
      Account.Log.writeLog(String.Format(Resources.sendeMail, receiver.Name), LogWeight.Info, LogSource.Mailbox);
      return (!Account.Send(new SendMailCommand(receiver, subject, message)).IsError);
    }
    /// <summary>
    /// Sends one command per receiver and keeps going after a failure; the result is false if any
    /// send failed and true for an empty receiver array.
    /// </summary>
    public bool send(String subject, String message, params Player[] receiver)
    {
      bool allSent = true;
      Account.Log.writeLog(String.Format(Resources.sendeMail, receiver.ToString(',')), LogWeight.Info, LogSource.Mailbox);
      for (int i = 0; i <= receiver.Length - 1; i++)
      {
        if (Account.Send(new SendMailCommand(receiver[i], subject, message)).IsError) { allSent = false; };
      }
      return allSent;
    }

    /// <summary>
    /// Mails are sorted by ascending Index before deleting. Only deletions that report success are
    /// counted for the log line, and a poll follows even when nothing was deleted.
    /// </summary>
    public void delete(params Mail[] mail)
    {
      int deletedCount = 0;
      mail = [.. mail.OrderBy(item => item.Index)];
      foreach (Mail letter in mail)
      {
        if (letter.delete())
          deletedCount++;
      }
      Account.Log.writeLog(String.Format(Resources.loescheMail, deletedCount), LogWeight.Info, LogSource.Mailbox);
      update();
    }
    /// <summary>
    /// Each case filters the received-mail snapshot from getMails, so sent mails are never touched.
    /// A DeleteType without a case deletes nothing but still logs a count of 0 and polls.
    /// </summary>
    public void deleteAll(DeleteType type)
    {
      int deletedCount = 0;
      switch (type)
      {
        case DeleteType.All:
          foreach (Mail mail in getMails())
          {
            if (mail.delete())
              deletedCount++;
          }
          break;
        case DeleteType.AllFights:
          foreach (Mail mail in getMails())
          {
            if (mail.Type == MessageType.WonFight || mail.Type == MessageType.LostFight)
            {
              if (mail.delete())
                deletedCount++;
            }
          }
          break;
        case DeleteType.WonFights:
          foreach (Mail mail in getMails())
          {
            if (mail.Type == MessageType.WonFight && mail.delete())
              deletedCount++;
          }
          break;
        case DeleteType.LostFights:
          foreach (Mail mail in getMails())
          {
            if (mail.Type == MessageType.LostFight && mail.delete())
              deletedCount++;
          }
          break;
        case DeleteType.GuildInvites:
          foreach (Mail mail in getMails())
          {
            if (mail.Type == MessageType.GuildInvite && mail.delete())
              deletedCount++;
          }
          break;
        case DeleteType.Read:
          foreach (Mail mail in getMails())
          {
            if (mail.IsRead && mail.delete())
              deletedCount++;
          }
          break;
        case DeleteType.AllSF:
          foreach (Mail mail in getMails())
          {
            // Matches the fixed display name that updateMessageList substitutes for the "admin"
            // sender.
            if (mail.Sender.Name == "Shakes & Fidget" && mail.delete())
              deletedCount++;
          }
          break;
      }
      Account.Log.writeLog(String.Format(Resources.loescheMail, deletedCount), LogWeight.Info, LogSource.Mailbox);
      update();
    }
    /// <summary>
    /// Entries are separated by ';' and fields by ','. The first field is the numeric id, the
    /// second the sender name, the third a flag compared with "1", and the last a timestamp.
    /// Parsing stops at the first entry with fewer than three fields or an empty first field, such
    /// as the empty piece after a trailing ';'.
    /// </summary>
    public void updateMessageList(string messagelist)
    {
      List<Mail> mails = new List<Mail>();
      var items = messagelist.Split(';');

      foreach (var item in items)
      {
        var subItems = item.Split(',');

        if (subItems.Length < 3 || subItems[0] == "")
          break;

        var sender = new Player(Account.Server) { Name = subItems[1] == "admin" ? "Shakes & Fidget" : subItems[1] };

        var header = item;
        // Drops the last field (the timestamp) so the remainder can be cut from the text before
        // it.
        header = header.Substring(0, header.LastIndexOf(','));

        var mailType = 0;

        var headerSubstring = header;
        // Starts the search at the comma after the third field. For "12,bob,1,7,1700" the header
        // is "12,bob,1,7", the search starts at 2+3+1+2=8, which is that comma, so typeStart is 9
        // and the remainder is "7".
        int typeStart = headerSubstring.IndexOf(',', subItems[0].Length + subItems[1].Length + subItems[2].Length + 2) + 1;
        headerSubstring = headerSubstring.Substring(typeStart, headerSubstring.Length - typeStart);

        // The whole remainder must be a plain integer. For "12,bob,1,7,abc,1700" the remainder
        // "7,abc" fails to parse and mailType becomes 0.
        if (int.TryParse(headerSubstring, out var headerint))
            mailType = headerint;
        else
            mailType = 0;
        
        mails.Add(new Mail(sender, Account, Account.Server.GetLocalTime(Convert.ToInt64(subItems.Last()), 0), SFTools.GetSFDecString(headerSubstring), null, mailType,false, Convert.ToInt64(subItems[0]), subItems[2] == "1", false) { MailBox = Account.Mailbox });
      }

      // Hands over a fresh copy of the parsed list as the new message page.
      update(new List<Mail>(mails), MailType.Message);
    }

    /// <summary>
    /// MakeList's items are read in groups of six: id, status code, type code, name, received
    /// timestamp and claimable-until timestamp. The loop needs all six items present, so with 13
    /// items the groups start at 0 and 6 and the last item is ignored. Unknown status codes count
    /// as Claimed and unknown type codes as GenericDelivery.
    /// </summary>
    public void updateRewardMails(string pendingrewards)
    {
      List<String> fields = pendingrewards.MakeList();
      AllRewardMails.Clear();
      for (int i = 0; i + 5 < fields.Count; i += 6)
      {
        var part = fields.Slice(i, 6);
        ClaimableMail rewardMail = new ClaimableMail
        {
          Status = part[1] switch
          {
            "0" => ClaimableStatus.Unread,
            "1" => ClaimableStatus.Read,
            "2" => ClaimableStatus.Claimed,
            _ => ClaimableStatus.Claimed
          },
          Typ = part[2] switch
          {
            "10" => ClaimableMailType.Coupon,
            "11" => ClaimableMailType.SupermanDelivery,
            "12" => ClaimableMailType.TwitchDrop,
            _ => ClaimableMailType.GenericDelivery,
          },
          MsgId = long.Parse(part[0]),
          Name = part[3],
          Received = Account.Server.GetLocalTime(long.Parse(part[4])),
          ClaimableUntil = Account.Server.GetLocalTime(long.Parse(part[5]))
        };
        AllRewardMails.Add(rewardMail);
      }
    }

    /// <summary>
    /// Claims every reward mail that is not claimed yet and still claimable, opening the unread
    /// ones first. Each answer refills AllRewardMails, so the list is copied before the loop.
    /// </summary>
    public void claimRewards()
    {
      foreach (var mail in AllRewardMails.Where(m => m.Status != ClaimableStatus.Claimed && m.ClaimableUntil > DateTime.Now).ToList())
      {
        var response = mail.Status == ClaimableStatus.Unread ? Account.Send(new OpenRewardsMail(mail.MsgId)) : null;
        if (response is not { IsError: true })
          response = Account.Send(new ClaimRewardsMail(mail.MsgId));
        Account.Log.writeLog(response.IsError ? $"Could not claim the reward mail {mail.Name}: {response.ErrorString}" : $"Claimed the reward mail {mail.Name}",
          response.IsError ? LogWeight.Warn : LogWeight.Info, LogSource.Mailbox);
      }
    }

    /// <summary>
    /// Splits on both ',' and ';' into one flat array and reads groups of six: id, opponent name, a
    /// text passed to Mail unchanged, a number, a timestamp and a flag compared with "1". The group
    /// count uses integer division, so 14 items give two groups and two leftovers. Parsing stops at
    /// the first group with an empty id.
    /// </summary>
    public void updateCombatLog(string combatloglist)
    {
      List<Mail> mails = new List<Mail>();
      string[] fields = combatloglist.Split(',', ';');
      for (int i = 0; i <= fields.Length / 6 - 1; i++)
      {
        if (fields[i * 6] == "")
          break;
        Player sender = new Player(Account.Server) { Name = fields[i * 6 + 1] };
        var mailType = Convert.ToInt32(fields[i * 6 + 3]);

        mails.Add(new Mail(sender, Account, Account.Server.GetLocalTime(Convert.ToInt64(fields[i * 6 + 4]), 0), fields[i * 6 + 2], null, mailType, true, Convert.ToInt64(fields[i * 6]), false, fields[i * 6 + 5] == "1") { MailBox = Account.Mailbox });

      }
      update(new List<Mail>(mails), MailType.Combat);
    }


    /// <summary>
    /// Replaces one page, rebuilds AllMails from every page and recomputes the counters.
    /// </summary>
    private void update(List<Mail> newMail, MailType type)
    {
      AllMails.Clear();
      _mailPages[type] = newMail;

      foreach (var page in _mailPages.Values)
        AllMails.AddRange(page);

      // With CountAllUnreadMessages off, only unread mails of type Normal count; with it on, every
      // unread mail counts.
      UnreadMessages = AllMails.Count(m => !m.IsRead && (GlobalSettings.Settings.CountAllUnreadMessages || m.Type == MessageType.Normal));

      // The left side is read before the assignment, so this compares the old count with the new
      // one while storing it. Going from 5 to 7 mails raises the event with Value 7; an unchanged
      // total raises nothing.
      if (MailCount != (MailCount = AllMails.Count))
      {
        invokeMailCountChanged();
        Account.NotifyPropertyChanged(nameof(Account.Mailbox));
      }
    }

    public void update()
    {
      // Blocks the calling thread for 300 ms before the poll command is sent.
      Thread.Sleep(300);
      Account.Send(new PollCommand());
    }

    public void invokeMailCountChanged() { 
      BaseProgram.InvokeEvent(OnMailCountChanged, this, new GenericEventArgs<int> { Value = MailCount });
    }

    public void archive(string filename)
    {
      // An existing file is deleted first, then save is called with true for every received mail.
      if (File.Exists(filename))
        File.Delete(filename);
      foreach (Mail mail in getMails())
      {
        mail.save(filename, true);
      }
    }

    public override string ToString()
    {
      // Shows the received count with the unread count in brackets, e.g. "12 (3)".
      return $"{getMails().Count()} ({UnreadMessages})";
    }


    /// <summary>
    /// Returns an empty list unless combat logs are used for rerolls. The first pass unmarks saved
    /// FortressDefenseNoPossibleAttack logs and counts the other saved ones. The second pass
    /// collects every counter-attackable mail and marks the unsaved ones. Each successful command
    /// is followed by a random pause of 500 to 1500 ms.
    /// </summary>
    public async Task<List<Mail>> GetPossibleCounterattacks()
    { 
      if (!Account.Settings.FortressAttackUseCombatlogForReroll)
        return [];
      
    int savedCount = 0;
    for (int i = 0; i < AllMails.Count; i++)
    {
      var savedMail = AllMails[i];
      if (savedMail.Saved)
      {
        if (savedMail.Type == MessageType.FortressDefenseNoPossibleAttack)
        {
          if (Account.Send(new MarkCombatLogCommand(savedMail.Index, false)).IsError)
          {//Marking the combat log went wrong
            // 100 acts as a stop value: the first pass ends here, and the second pass marks
            // nothing more.
            savedCount = 100; break;
          }
          await Task.Delay(Random.Shared.Next(500, 1500));
        }
        else
          savedCount++;
      }
    }
      
    var possibleCounterAttacks = new List<Mail>();
      for (int i = 0; i < AllMails.Count; i++)
      {
        var newMail = AllMails[i];
        if (newMail.CounterAttackable)
        {
          possibleCounterAttacks.Add(newMail);
          // Mails are still collected once savedCount reaches 100, but they are not marked. The
          // second pass never increments savedCount, so only the first pass's count or a failed
          // command reaches the limit.
          if(!newMail.Saved && savedCount < 100 )
          {
            if (Account.Send(new MarkCombatLogCommand(newMail.Index, true)).IsError)
            {
              savedCount = 100;
            }
            else
              await Task.Delay(Random.Shared.Next(500, 1500));
          }
        }
      }
    return possibleCounterAttacks;
    }

  }

  /// <summary>
  /// Plain data for one reward mail, filled only by updateRewardMails.
  /// </summary>
  public class ClaimableMail
  {
    public long MsgId { get; set; }

    public string Name { get; set; } = string.Empty;

    public ClaimableMailType Typ { get; set; }

    public ClaimableStatus Status { get; set; }

    public DateTime Received { get; set; }

    public DateTime ClaimableUntil { get; set; }

  }

}
