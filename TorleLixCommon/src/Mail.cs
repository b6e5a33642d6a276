/*
 * Models one in-game message and derives its MessageType from a raw type code and a fight-log
 * flag, rewriting subject and message with localized text for fight and guild notices. The body is
 * fetched on demand by load through the owning MailBox's account, and save calls load as well.
 * reply, delete and load all need MailBox to be set. delete removes the mail on the server, then
 * raises OnDeletedMessage and updates the MailBox's list and count. Two mails are equal when
 * subject, date, sender and receiver match.
 */
using System;
using System.ComponentModel;
using System.IO;
using TorleLix.Properties;

namespace TorleLix.Common;

public class Mail : BaseClass, INotifyPropertyChanged
{
    public string Subject { get; private set; }
    private string _message = "";
    public Player Sender { get; private set; }
    public Player Receiver { get; private set; }
    public DateTime Date { get; private set; }
    public string Message
    {
        get { return _message; }
        // Null or empty values keep the current text; other values are stored after
        // GetSFDecString.
        private set { _message = string.IsNullOrEmpty(value) ? _message : value.GetSFDecString(); }
    }


    public bool IsRead
    {
        get { return _isRead; }
        // PropertyChanged fires only on a real change.
        set
        {
            if (_isRead == value)
                return;

            _isRead = value;
            NotifyPropertyChanged("IsRead");
        }
    }
    private bool _isRead = false;

    public long Index { get; set; }
    public MessageType Type { get; set; }
    public bool Saved { get; private set; }

    /// <summary>
    /// Gets a value indicating whether this <see cref="Mail"/> is counterattackable.
    /// Hence the mail was an arena battle-mail.
    /// </summary>
    public bool CounterAttackable { get; private set; }

    public MailBox MailBox { get; set; }

    public bool IsGuildFightMsg => Type is MessageType.WonGuildFight or MessageType.LostGuildFight;

    public event PropertyChangedEventHandler? PropertyChanged;
    public event EventHandler<GenericEventArgs<Mail>>? OnDeletedMessage;

    protected void NotifyPropertyChanged(string propertyName = "")
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public Mail(Player sender, Player receiver, DateTime date, string subject, string message, int mailType, bool fightlog, long index = 0, bool read = false, bool saved = false) : base("Mail")
    {
        Sender = sender;
        Receiver = receiver;
        Date = date;
        Subject = subject;
        Message = message;
        Index = index;
        IsRead = read;
        Saved = saved;
        // Only fight-log mails with raw code 9 can be counterattacked.
        CounterAttackable = fightlog && mailType == 9;
        // For fight logs, code 0 gives 6 plus the numeric Subject, code 2 gives 26 plus it, and
        // other codes stay; for other mails, 0 stays 0 and any other code adds 20. E.g. fight log,
        // code 2, subject "1" gives 27; plain mail with code 3 gives 23. A non-numeric Subject in
        // the first two cases makes Convert.ToInt32 throw.
        Type = (MessageType)(fightlog ?
            mailType switch
            {
                0 => 6 + Convert.ToInt32(Subject),
                2 => 26 + Convert.ToInt32(Subject),
                _ => mailType
            } :
            mailType != 0 ? 20 + mailType : mailType);

        // In fight mails the Subject carried the number used above, so it is replaced with
        // localized text once the type is known.
        if (Type is MessageType.WonFight or MessageType.LostFight)
        {
            var fight = Type == MessageType.LostFight ? Resources.verloren : Resources.gewonnen;
            Subject = string.Format(Resources.NachrichtAngriff, fight);
        }
        else if (Type is MessageType.WonGuildFight or MessageType.LostGuildFight)
        {
            var fight = Type == MessageType.LostGuildFight ? Resources.verloren : Resources.gewonnen;
            Subject = string.Format(Resources.GildenKampfMail, sender.Name, fight);
        }
        else if (Type == MessageType.GuildInvite)
        {
            Subject = Resources.Gildeneinladung;
            if (!string.IsNullOrEmpty(Message))
            {
                // Formats the raw message argument, not the converted Message, and the result
                // passes through the setter's conversion again.
                Message = string.Format(Resources.GildeneinladungSpez, message);
            }
        }
        else if (Type == MessageType.GuildKick)
        {
            Subject = Resources.Gildenrauswurf;
            if (!string.IsNullOrEmpty(Message))
            {
                Message = string.Format(Resources.GildenrauswurfSpez, message);
            }
        }
        else if (Type == MessageType.GuildDeleted)
        {
            Subject = Resources.Gildeaufgeloest;
            if (!string.IsNullOrEmpty(Message))
            {
                // Formats the sender Player object itself, not its Name, together with the raw
                // message.
                Message = string.Format(Resources.Gildeaufgeloestspez, sender, message);
            }
        }
    }

    /// <summary>
    /// Only the plain-mail branch sets wasLoaded, so fight and guild-fight mails query the server
    /// on every call; a null response leaves Message unchanged.
    /// </summary>
    public void load()
    {
        if (wasLoaded)
            return;

        if (Type is MessageType.LostFight or MessageType.WonFight)
        {
            var response = MailBox.Account.Send(new ReliveFightCommand(Index)).getResponse<ArenaResponse>();
            if (response != null)
            {
                var fight = Type == MessageType.LostFight ? Resources.verloren : Resources.gewonnen;
                var text = string.Format(Resources.MailArenaattack, response.Foe.getName(), fight);
                text += "\n";
                text += "\n";
                text += response.Reward.getStandardRewardLogString();

                Message = text;
            }
        }
        else if (Type == MessageType.LostGuildFight || Type == MessageType.WonGuildFight)
        {
            var response = MailBox.Account.Send(new ReliveGuildFightCommand(Index, Guild.GetOtherGuild(MailBox.Account.Server, Sender.Name))).getResponse<GuildFightResponse>();
            if (response != null)
            {
                Message = response.Text;
            }
        }
        else
        {
            var result = MailBox.Account.Send(new ViewMailCommand(Index));
            var viewMail = result.viewMail;
            if (viewMail != null)
            {
                Message = viewMail;
                wasLoaded = true;
            }
        }
    }

    private bool wasLoaded = false;

    public void reply(string message)
    {
        // Replying to a reply adds another "RE: " prefix.
        MailBox.send(Sender, "RE: " + Subject, message);
    }

    /// <summary>
    /// Returns false without side effects for non-deletable types or a server error. On success the
    /// event is raised before the mail leaves AllMails; then MailCount is recomputed and listeners
    /// are notified.
    /// </summary>
    public bool delete()
    {
        if (!Type.IsDeletable())
            return false;

        if (MailBox.Account.Send(new DeleteMailCommand(Index)).IsError)
        {
            return false;
        }

        BaseProgram.InvokeEvent(OnDeletedMessage, this, new GenericEventArgs<Mail> { Value = this });

        MailBox.AllMails.Remove(this);
        MailBox.MailCount = MailBox.AllMails.Count;
        MailBox.invokeMailCountChanged();

        return true;
    }

    public void save(string file, bool append = false)
    {
        // load runs first, so the saved text holds the fetched body.
        load();
        // The localized Nachricht template has its literal \n sequences turned into line breaks
        // before formatting, and the trailing empty element ends the block with a newline.
        string text = string.Join(Environment.NewLine, "########  ########", string.Format(Resources.Sender, Sender.Name), string.Format(Resources.Betreff, Subject),
            string.Format(Resources.Nachricht.Replace("\\n", Environment.NewLine), Message), "");
        if (append)
        {
            File.AppendAllText(file, text);
        }
        else
        {
            File.WriteAllText(file, text);
        }
    }

    public override bool Equals(object? obj)
    {
        // Accepts the same type or a subclass, and null fails the check. Sender and Receiver are
        // compared with ==.
        if (GetType().IsAssignableFrom(obj?.GetType()))
        {
            var mail = (Mail)obj;
            return Subject == mail.Subject && Date == mail.Date && Sender == mail.Sender && Receiver == mail.Receiver;
        }
        return false;
    }

    public override int GetHashCode()
    {
        // Hashes the concatenated subject, date, sender name and receiver name.
        return (Subject + Date + Sender.Name + Receiver.Name).GetHashCode();
    }
}
