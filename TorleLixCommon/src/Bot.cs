/*
 * Holds the program-wide list of accounts as a lazily created singleton and drives the accounts as
 * a group. The first read of CurrentBot builds the instance, which starts the stats timer and the
 * notification timer, and then loads accounts from the shared ini file. If that load fails, a
 * backup that passes validation is used instead. Account sections become Account objects that are
 * added under a writer lock, which raises the add and status events; other code reads a snapshot
 * array taken under the reader lock. Bulk login, start, stop, pause and cancel calls walk that
 * snapshot, and a timer driven by the global notify interval e-mails log entries that have not
 * been sent yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorleLix.Common.Engine;
using TorleLix.Control.Settings;
using TorleLix.Utilities;
using System.Text;
using System.Net.Mail;
using System.Timers;
using System.Threading;
using TorleLix.Properties;
using Timer = System.Timers.Timer;

namespace TorleLix.Common;

public class Bot {
    /// <summary>
    /// The add and delete helpers change this list under the _lock writer lock; other threads
    /// should enumerate the ThreadSafeAccounts snapshot instead.
    /// </summary>
    public List<Account> Accounts { get; } = [];
    /// <summary>
    /// Stays null until a positive notify interval is configured, and is replaced on every settings
    /// change.
    /// </summary>
    private Timer _emailNotifications;
    private readonly ReaderWriterLock _lock = new ReaderWriterLock();

    /// <summary>
    /// Backing field for CurrentBot; the static validateAccountsInIni also reads it, so that helper
    /// works only after the instance exists.
    /// </summary>
    private static Bot _bot;
    public static Bot CurrentBot {
        get {
            // The instance is created on first access, and both the constructor and load run
            // inside this getter.
            if(_bot == null) {
                _bot = new Bot();
                // The backup path runs only when load reports failure; each candidate backup file
                // must pass validateAccountsInIni.
                if(!_bot.load()) {
                    if(IniFile.Instance.RestoreBackup(IniFile.Instance.FileName, inifilename => validateAccountsInIni(inifilename))) {
                        Log.GeneralLog.writeLog("Loaded backup because the original Acc.ini was considered invalid!", LogWeight.HeavyError, LogSource.Core, null, true);
                        // Reload raises OnReload, which the constructor subscribed to, so load
                        // runs again on the restored file.
                        IniFile.Instance.Reload();
                    } else {
                        Log.GeneralLog.writeLog("Tried loading backups, but all were considered invalid so I go with the original one.", LogWeight.HeavyError, LogSource.Core, null, true);
                    }
                }
            }
            return _bot;
        }
    }

    /// <summary>
    /// Interval of 45*60*1000 = 2,700,000 ms; at each one the loaded accounts save a progress snapshot.
    /// </summary>
    private Timer StatsTimer { get; set; }

    [Obsolete("GlobalSettings.Settings benutzen")]
    public GlobalSettings Settings => GlobalSettings.Settings;

    /// <summary>
    /// The copy is taken under the reader lock, so callers can enumerate while other threads add or
    /// remove; later changes do not appear in the returned array.
    /// </summary>
    public Account[] ThreadSafeAccounts {
        get {
            _lock.AcquireReaderLock(Timeout.Infinite);
            try {
                return Accounts.ToArray();
            } finally {
                _lock.ReleaseReaderLock();
            }
        }
    }

    public event EventHandler<GenericEventArgs<Tuple<Account, TypeOfAccountChange>>> OnAccountStatusChanged;
    public event EventHandler<GenericEventArgs<KeyValuePair<Account, bool>>> OnAddAccount;
    public event EventHandler<GenericEventArgs<Account>> OnRemoveAccount;
    public event EventHandler<GenericEventArgs<Account>> OnSfAccountLinkError;

    /// <summary>
    /// Loads the candidate into a separate IniFile instance and stops at the first section that
    /// validateAccountSection rejects; a file with no sections passes.
    /// </summary>
    static bool validateAccountsInIni(string inifilename) {
        var readonlyIni = new IniFile(false);
        readonlyIni.Load(inifilename);
        var allAccountsValid = true;
        foreach(var s in readonlyIni.Sections) {
            if(!_bot.validateAccountSection(s)) {
                allAccountsValid = false;
                break;
            }
        }
        readonlyIni.Close();


        return allAccountsValid;
    }

    /// <summary>
    /// Order: guild data, the stats timer, then Settings_OnChanged is subscribed and called once by
    /// hand so the notification timer matches current settings. The reload hook is attached last,
    /// before CurrentBot calls load.
    /// </summary>
    Bot() {
        Guild.load();
        StatsTimer = new Timer(45 * 60 * 1000);
        StatsTimer.Elapsed += (_, _) => { foreach (var a in ThreadSafeAccounts.Where(a => a.IsLoaded)) a.SaveProgress(); };
        StatsTimer.Start();
        BaseProgram.Instance.ProcessMessageLoop();
        GlobalSettings.Settings.OnChanged += Settings_OnChanged;
        Settings_OnChanged(null, null);
        BaseProgram.Instance.ProcessMessageLoop();
        IniFile.Instance.OnReload += IniFile_OnReload;
    }

    void IniFile_OnReload(object sender, EventArgs e) {
        load();
    }

    /// <summary>
    /// Reconciles the list with the ini: accounts whose section is gone are logged out and dropped
    /// under the writer lock, raising OnRemoveAccount, then SSO sections and new character sections are loaded. Accounts whose section still exists
    /// are left as they are. Always returns true.
    /// </summary>
    public bool load() {
        var threadSafeAccounts = ThreadSafeAccounts;
        foreach(var acc in threadSafeAccounts) {
            if(IniFile.Instance.GetSection(acc.Settings.Block) == null) {
                acc.logout();
                // The loop walks the snapshot, so removing from the live list inside it does not
                // disturb the enumeration.
                deleteAccountInternal(acc);
                OnRemoveAccount?.Invoke(this, new GenericEventArgs<Account> { Value = acc });
            }
        }
        loadAllSsoAccountsFromIni();
        loadAllCharactersFromIni();
        BaseProgram.Instance.ProcessMessageLoop();
        return true;
    }

    private void loadAllSsoAccountsFromIni() {
        foreach(var s in IniFile.Instance.Sections) {
            if(isIniBlockSsoBlock(s)) {
                // Constructing SsoAccountSettings is the whole effect here; this class does not
                // keep the object.
                new SsoAccountSettings(s.Name);
            }
            BaseProgram.Instance.ProcessMessageLoop();
        }
    }

    private void loadAllCharactersFromIni() {
        foreach(var s in IniFile.Instance.Sections) {
            // Skips special blocks and sections that already back an account, so a load after a
            // reload adds only new sections.
            if(!IniFile.isSpecialBlock(s.Name, false) && !ThreadSafeAccounts.Where(a => a.Settings.Block == s.Name).Any()) {
                if (!isIniBlockSsoBlock(s) && validateAccountSection(s)) {
                    var account = new Account(new Settings(s.Name), true);
                    // Accounts with no resolvable server, an empty address or an empty server URL
                    // are skipped without a log entry; the rest go through addAccount with no
                    // login check and no save.
                    if (account.Server != null && !string.IsNullOrEmpty(account.Settings.Address) && !string.IsNullOrEmpty(account.Server.Url)) {
                        addAccount(account);
                    }
                }
            }
            BaseProgram.Instance.ProcessMessageLoop();
        }
    }

    /// <summary>
    /// Special sections and sections already in use count as valid; any other section must have a
    /// non-empty value under the key that Settings.Address maps to.
    /// </summary>
    private bool validateAccountSection(IniFile.IniSection s) {
        if(!IniFile.isSpecialBlock(s.Name, false) && !ThreadSafeAccounts.Where(a => a.Settings.Block == s.Name).Any()) {
            // Reading the key name from the SettingAttribute on Settings.Address keeps this check
            // in step with the key that Settings uses.
            var key = typeof (Settings).GetProperty(nameof(TorleLix.Common.Settings.Address))?.GetCustomAttributes(false).OfType<SettingAttribute>().FirstOrDefault()?.Key;
            if (string.IsNullOrEmpty(s.GetKey(key)?.Value)) {
                Log.GeneralLog.writeLog("Couldn't add account because of empty adress on " + s.Name + Environment.NewLine +
                    "Debug:" + s.Name + ", ini section stuff count: " + s.Keys.Count + Environment.NewLine +
                    "StackTrace: " + Environment.StackTrace, LogWeight.Debug, LogSource.Core, null, true);
                return false;
            }
        }
        return true;
    }

    private static bool isIniBlockSsoBlock(IniFile.IniSection s) {
        // Sections whose name starts with "SSO:" hold SSO logins rather than characters; the
        // prefix match is case-sensitive.
        return s.Name.StartsWith("SSO:");
    }

    /// <summary>
    /// Stops the old timer and builds a new one from NotifyInterval, so an interval of zero or less
    /// leaves notifications off.
    /// </summary>
    void Settings_OnChanged(object sender, SettingsChangedEventArgs e) {
        _emailNotifications?.Stop();
        if (GlobalSettings.Settings.NotifyInterval.TotalMilliseconds > 0) {
            _emailNotifications = new Timer { Interval = GlobalSettings.Settings.NotifyInterval.TotalMilliseconds };
            _emailNotifications.Elapsed += _emailNotifications_Elapsed;
            _emailNotifications.Start();
        }
    }

    /// <summary>
    /// Runs on a timer thread at each interval. Progress is sent every time, but the mail part
    /// returns early unless e-mail is the notify type and NotifyEmail parses as a MailAddress.
    /// </summary>
    void _emailNotifications_Elapsed(object sender, ElapsedEventArgs e) {
        ProgressUtility.SendProgress();
        if (GlobalSettings.Settings.NotifyType != NotifyType.Email) {
            return;
        }
        try {
            // The MailAddress is built only to check the address format; a FormatException means
            // nothing is sent.
            new MailAddress(GlobalSettings.Settings.NotifyEmail);
        } catch (FormatException) {
            return;
        }
        var hasNewLogEntries = false;
        var allNewLogEntries = new StringBuilder();
        foreach (var a in ThreadSafeAccounts) {
            // Collects entries at or above NotifyLevel that have not been mailed. Only accounts
            // with Notify on get their entries marked, so entries of other accounts stay pending.
            var newLogEntriesPerAccount = a.Log.Entries.Where(l => !l.SentNotification && l.Weight >= GlobalSettings.Settings.NotifyLevel).ToArray();
            if (a.Settings.Notify && newLogEntriesPerAccount.Any()) {
                hasNewLogEntries = true;
                allNewLogEntries.AppendLine("<hr/>");
                allNewLogEntries.AppendLine("→ " + a.Identifier);
                // The header shows the time of the first pending entry in day.month.year
                // hour:minute:second form.
                allNewLogEntries.AppendLine($"<br/>→ {newLogEntriesPerAccount.First().Time:dd.MM.yyyy HH:mm:ss}");
                allNewLogEntries.AppendLine("<hr/>");
                var logTable = new StringBuilder();
                foreach (var l in newLogEntriesPerAccount) {
                    logTable.AppendLine("<tr>");
                    logTable.AppendLine($"<td>{l.Time:dd.MM.yyyy HH:mm:ss}</td>");
                    logTable.AppendLine($"<td>{l.Weight}</td>");
                    logTable.AppendLine($"<td>{l.Source}</td>");
                    logTable.AppendLine("<td>" + l.Entry + "</td>");
                    if (l.Exception != null) {
                        logTable.AppendLine($"<td colspan=\"3\">{l.Exception.getExceptionDetails()}</td>");
                    }
                    logTable.AppendLine("</tr>");
                    // The flag is set while the row is built, before MailHelper.send runs.
                    l.SentNotification = true;
                }
                allNewLogEntries.AppendLine(MailHelper.buildTable(logTable.ToString()));
            }
        }
        if (hasNewLogEntries) {
            MailHelper.send(GlobalSettings.Settings.NotifyEmail, Resources.NotificationMailSubject, MailHelper.buildOuterHTML(allNewLogEntries.ToString(), GlobalSettings.Settings.GLOBALDSKIN), true);
        }
    }

    /// <summary>
    /// Each login runs on its own thread created with onlyonce set; when createThread returns null,
    /// nothing is started for that account.
    /// </summary>
    public void loginAllAccounts() {
        var accs = ThreadSafeAccounts;
        foreach (var acc in accs) {
            if(!acc.IsLoggedIn) {
                PerformanceHelper.createThread(() => acc.login(), "Login for Account: " + acc.Identifier, onlyonce: true)?.Start();
            }
        }
    }

    /// <summary>
    /// Progress is (i+1)*100/count with integer division, e.g. the 2nd of 3 accounts reports 66;
    /// only logged-in accounts report. One snapshot is taken for the whole walk.
    /// </summary>
    public void logoutAllAccounts(IProgress<ProgressEventArgs> progress = null, bool force = false) {
        var accs = ThreadSafeAccounts;
        for (var i = 0; i < accs.Length; i++) {
            var acc = accs[i];
            if(acc.IsLoggedIn) {
                progress?.Report(new ProgressEventArgs(Resources.StoppingAccounts, string.Format(Resources.Stopping, acc), ((i + 1) * 100 / accs.Length), false));
                acc.stop(force);
                acc.logout();
            }
        }
    }

    /// <summary>
    /// Sleeps LoginWaitTime on the calling thread before each account that is not started, so the
    /// call blocks that long per account. Each worker polls once a second until the account reports
    /// IsLoaded or its token is cancelled.
    /// </summary>
    public void startAllAccounts() {
        var accs = ThreadSafeAccounts;
        foreach (var acc in accs) {
            if(!acc.IsStarted) {
                System.Threading.Thread.Sleep(GlobalSettings.Settings.LoginWaitTime);
                PerformanceHelper.createThread(cancellationToken => {
                    acc.start(cancellationToken);
                    while(!acc.IsLoaded && !cancellationToken.IsCancellationRequested) {
                        System.Threading.Thread.Sleep(1000);
                    }
                }, "Login for Account: " + acc.Identifier, onlyonce: false, saveBackground: true).Start();
            }
        }
    }

    /// <summary>
    /// Stops started accounts without logging them out; progress is computed as in
    /// logoutAllAccounts.
    /// </summary>
    public void stopAllAccounts(IProgress<ProgressEventArgs> progress = null, bool force = false) {
        var accs = ThreadSafeAccounts;
        for (var i = 0; i < accs.Length; i++) {
            var acc = accs[i];
            if(acc.IsStarted) {
                progress?.Report(new ProgressEventArgs(Resources.StoppingAccounts, string.Format(Resources.Stopping, acc), ((i + 1) * 100 / accs.Length), false));
                acc.stop(force);
            }
        }
    }

    /// <summary>
    /// Waits a random time after every account, whether logged in or not; Min and Max keep the
    /// range ordered even if the two settings are swapped.
    /// </summary>
    public void CancelAllActions() {
        Random rand = new Random();
        foreach (var acc in ThreadSafeAccounts) {
            if(acc.IsLoggedIn) {
                acc.cancelCurrentAction();
            }
            Thread.Sleep(rand.Next(Math.Min(GlobalSettings.Settings.MinWaitTime, GlobalSettings.Settings.MaxWaitTime), Math.Max(GlobalSettings.Settings.MinWaitTime, GlobalSettings.Settings.MaxWaitTime)));
        }
    }

    /// <summary>
    /// Without checkLogin, the account is added as it is and, if Autologin is set, started on a
    /// separate thread; the result is always (true, null). With checkLogin, login runs on the
    /// caller's thread, and the account is added only if login succeeds; the login response is
    /// returned either way.
    /// </summary>
    public (bool, Response) addAccount(Account acc, bool checkLogin = false, bool save = false) {
        if (!checkLogin) {
            addAccountInternal(acc, save);
            if (acc.Settings.Autologin) {
                PerformanceHelper.createThread(() => startAccount(acc), "startAccount-" + acc.Identifier, onlyonce: false).Start();
            }
            return (true, null);
        } else {
            var (success, resp) = acc.login();
            if(success) {
                addAccountInternal(acc, save);
            }
            return (success, resp);
        }
    }

    public void startAccount(Account acc) {
        // Locking on a string literal serialises all startAccount calls in the process, so
        // concurrent autologin starts are spaced by at least LoginWaitTime.
        lock("InitialAccountStart") {
            System.Threading.Thread.Sleep(GlobalSettings.Settings.LoginWaitTime);
            // A new CancellationToken can never be cancelled, so nothing can cancel this start
            // through its token.
            PerformanceHelper.createThread(() => acc.start(new CancellationToken()), "startAccountDirectly", onlyonce: false).Start();
        }
    }

    /// <summary>
    /// Removes each account and raises OnRemoveAccount for it, without stopping it, logging it out,
    /// deleting its settings or saving the ini.
    /// </summary>
    public void deleteAllAccounts() {
        _lock.AcquireWriterLock(Timeout.Infinite);
        try {
            foreach (Account acc in ThreadSafeAccounts) {
                Accounts.Remove(acc);
                if(OnRemoveAccount != null) OnRemoveAccount(this, new GenericEventArgs<Account> { Value = acc });
            }
            Accounts.Clear();
        } finally {
            _lock.ReleaseWriterLock();
        }
    }

    /// <summary>
    /// The events are raised after the writer lock is released, so handlers can read
    /// ThreadSafeAccounts; save=true asks the ini file to persist.
    /// </summary>
    void addAccountInternal(Account acc, bool save) {
        _lock.AcquireWriterLock(Timeout.Infinite);
        try {
            Accounts.Add(acc);
        } finally {
            _lock.ReleaseWriterLock();
        }
        OnAddAccount?.Invoke(this, new GenericEventArgs<KeyValuePair<Account, bool>> { Value = new KeyValuePair<Account, bool>(acc, save) });
        InvokeAccountChangedEvent(acc, TypeOfAccountChange.DeleteAdd);
        if (save) {
            IniFile.Instance.RequestSave();
        }
    }

    void deleteAccountInternal(Account acc) {
        _lock.AcquireWriterLock(Timeout.Infinite);
        try {
            Accounts.Remove(acc);
        } finally {
            _lock.ReleaseWriterLock();
        }
    }

    /// <summary>
    /// Acts only on accounts in the list. The account is stopped and logged out before removal,
    /// then its settings section is deleted, events are raised and an ini save is requested.
    /// </summary>
    public void deleteAccount(Account acc) {
        if(ThreadSafeAccounts.Contains(acc)) {
            acc.stop();
            acc.logout();
            deleteAccountInternal(acc);
            acc.Settings.delete();
            if(OnRemoveAccount != null) OnRemoveAccount(this, new GenericEventArgs<Account> { Value = acc });
            InvokeAccountChangedEvent(acc, TypeOfAccountChange.DeleteAdd);
            IniFile.Instance.RequestSave();
        }
    }

    /// <summary>
    /// Raises OnAccountStatusChanged with the account and the kind of change; nothing happens when
    /// there are no subscribers.
    /// </summary>
    public void InvokeAccountChangedEvent(Account acc, TypeOfAccountChange typeChange) {
        if(OnAccountStatusChanged != null) OnAccountStatusChanged(this, new GenericEventArgs<Tuple<Account, TypeOfAccountChange>> { Value = new Tuple<Account, TypeOfAccountChange>(acc, typeChange) });
    }

    public void InvokeSfAccountLinkErrorEvent(Account acc) {
        OnSfAccountLinkError?.Invoke(this, new GenericEventArgs<Account> { Value = acc });
    }

    /// <summary>
    /// Only started accounts are paused; minutes is passed through unchanged.
    /// </summary>
    public void Pause(int minutes) {
        foreach(var acc in ThreadSafeAccounts) {
            if (acc.IsStarted)
                acc.Pause(minutes);
        }
    }

    /// <summary>
    /// For each logged-in account, in turn on the calling thread: cancel its current action, wait a
    /// random time, run the city guard tasker for the given hours, then wait again.
    /// </summary>
    public void StartCityGuardNow(int hours) {
        foreach (var acc in ThreadSafeAccounts) {
            if (acc.IsLoggedIn) {
                acc.cancelCurrentAction();
                Thread.Sleep(Random.Shared.Next(Math.Min(GlobalSettings.Settings.MinWaitTime, GlobalSettings.Settings.MaxWaitTime), Math.Max(GlobalSettings.Settings.MinWaitTime, GlobalSettings.Settings.MaxWaitTime)));
                acc.Taskers.Cityguard.work(hours);
                Thread.Sleep(Random.Shared.Next(Math.Min(GlobalSettings.Settings.MinWaitTime, GlobalSettings.Settings.MaxWaitTime), Math.Max(GlobalSettings.Settings.MinWaitTime, GlobalSettings.Settings.MaxWaitTime)));
            }
        }
    }

    /// <summary>
    /// Matches the identifier against the ini block name, ignoring case; returns null when nothing
    /// matches. The lookup goes through CurrentBot, not this instance.
    /// </summary>
    public Account findAccount(string identifier) {
        return Bot.CurrentBot.ThreadSafeAccounts.FirstOrDefault(a => 0 == string.Compare(a.Settings.Block, identifier, StringComparison.OrdinalIgnoreCase));
    }
}
