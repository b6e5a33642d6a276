/*
 * Records account progress snapshots and reports daily progress by mail. SaveProgress stores
 * absolute totals read from the live account. GetProgress subtracts a stored snapshot from the
 * current totals. SendProgress runs at most once per day: for each account it reports the change
 * since yesterday midnight and remembers the send in runtime info under LAST_PROGRESS_SENT.
 */
using System;
using System.Linq;
using System.Text;
using TorleLix.Common;
using TorleLix.Properties;

namespace TorleLix.Utilities;

public static class ProgressUtility
{
    /// <summary>
    /// Null until the first SendProgress call loads it from runtime info; afterwards it lives only
    /// in memory.
    /// </summary>
    private static DateTime? _lastProgressSend;

    public static void SaveProgress(this Account a)
    {
        var dao = ISqliteDao.Instance;
        var serverUrl = a.Server.Url;
        var guildName = a.Guild?.Name;
        var accountName = a.Name;
        long? xp = a.Experience;
        int? level = a.Level;
        // Null when there is no pet collection; otherwise the sum of each pet's Item2 level.
        int? petLevel = a.PetCollection?.Pets?.Sum(v => v.Value.Item2.Level);
        // Dungeons with negative progress are left out of the sum.
        int? dungeonLevel = a.DungeonCollection.Dungeons.Values.Where(v => v.Progress >= 0).Sum(v => v.Progress);
        long? attributes = a.Skills.getSkillList(true).Sum(v => v.Value.BaseValue);
        long? honor = a.Honor;
        var fortressHonor = a?.Fortress?.Honor;

        dao.SaveProgress(serverUrl, guildName, accountName, xp, level, petLevel, dungeonLevel, attributes, honor, fortressHonor);
    }

    public static AccountProgress[] GetStatistics(this Account a)
    {
        var dao = ISqliteDao.Instance;
        return dao.GetProgress(a.Server.Url, a.Name);
    }

    /// <summary>
    /// The snapshot used is the newest one ending before since. Example: snapshots ending two days
    /// ago at 22:00 and yesterday at 22:00, with since set to yesterday midnight, select the first
    /// one.
    /// </summary>
    public static AccountProgress GetProgress(this Account a, DateTime since)
    {
        var dao = ISqliteDao.Instance;
        var progresses = dao.GetProgress(a.Server.Url, a.Name);
        var start = progresses.Where(p => p.EndTime < since).OrderByDescending(p => p.EndTime).FirstOrDefault();

        if (start == null)
        {
            // With no snapshot before since, the earliest one is used, so the span starts later
            // than requested.
            start = progresses.OrderBy(p => p.EndTime).FirstOrDefault();
        }

        if (start == null)
        {
            //no progress recorded yet
            return new AccountProgress();
        }

        var result = new AccountProgress
        {
            StartTime = start.EndTime,
            EndTime = DateTime.Now,
            AccountLevelGained = a.Level - start.AccountLevelGained,
        };

        result.AttributeLevelBought = a.Skills.getSkillList(true).Sum(v => v.Value.BaseValue) - start.AttributeLevelBought;
        result.DungeonLevelFinished = a.DungeonCollection.Dungeons.Values.Where(v => v.Progress >= 0).Sum(v => v.Progress) - start.DungeonLevelFinished;
        // A missing fortress makes the subtraction null, and the result becomes 0.
        result.FortressHonorGained = (a?.Fortress?.Honor - start.FortressHonorGained) ?? 0;
        result.HonorGained = a.Honor - start.HonorGained;
        result.PetLevelGained = a.PetCollection?.Pets != null ? a.PetCollection.Pets.Sum(v => v.Value.Item2.Level) - start.PetLevelGained : 0;
        result.Xp = a.Experience - start.Xp;

        return result;
    }

    public static void SendProgress()
    {
        if (!_lastProgressSend.HasValue)
        {
            // A missing or unparsable value falls back to two days ago, which lets the check below
            // pass and a send happen now.
            if (DateTime.TryParse(ISqliteDao.Instance.GetRuntimeInfo("LAST_PROGRESS_SENT"), out var lastSend))
            {
                _lastProgressSend = lastSend;
            }
            else
            {
                _lastProgressSend = DateTime.Now.AddDays(-2);
            }
        }

        // After a send the stored value is yesterday midnight. Later on the same day D it equals
        // Today minus one day, so the call returns; on day D+1 it is older, so a report is sent.
        if (_lastProgressSend >= DateTime.Today.AddDays(-1)) //only once per day
        {
            return;
        }

        var startTime = DateTime.Today.AddDays(-1);

        try
        {
            // With the setting off the day is still marked as handled below, so no mail covers it
            // later.
            if (GlobalSettings.Settings.SendProgress)
            {
                var result = new StringBuilder();
                foreach (var acc in Bot.CurrentBot.ThreadSafeAccounts)
                {
                    result.AppendLine("====================");
                    result.AppendLine(acc.Identifier);
                    result.AppendLine("--------------------");

                    var progress = GetProgress(acc, startTime);

                    result.AppendLine($"{Resources.XP}: {progress.Xp}");
                    result.AppendLine($"{Resources.Level}: {progress.AccountLevelGained}");
                    result.AppendLine($"{Resources.Attributes}: {progress.AttributeLevelBought}");
                    result.AppendLine($"{Resources.Ehre}: {progress.HonorGained}");
                    result.AppendLine($"{Resources.DungeonLevel}: {progress.DungeonLevelFinished}");
                    result.AppendLine($"{Resources.FortressHonor}: {progress.FortressHonorGained}");
                    result.AppendLine($"{Resources.PetLevel}: {progress.PetLevelGained}");
                    result.AppendLine("====================");
                    result.AppendLine();
                }

                doSend(string.Format(Resources.ProgressSubject, startTime.ToString()), result.ToString());
            }

            // MailHelper.send swallows its own errors, so a failed mail still counts as sent; only
            // an exception that reaches this method's catch leaves the day open for the next call.
            _lastProgressSend = startTime;
            // Stored via ToString and parsed back with DateTime.TryParse, both using the current
            // culture.
            ISqliteDao.Instance.SetRuntimeInfo("LAST_PROGRESS_SENT", _lastProgressSend.ToString());
        }
        catch (Exception e)
        {
            Log.GeneralLog.writeLog("send progress failed", LogWeight.Error, LogSource.Account, e);
        }
    }

    private static void doSend(string subject, string message)
    {
        try
        {
            // Built only to check the address; a malformed address ends the send without mail.
            new System.Net.Mail.MailAddress(GlobalSettings.Settings.NotifyEmail);
        }
        catch (FormatException) //ignored, means there is no valid receiver mail adress!
        {
            return;
        }

        MailHelper.send(GlobalSettings.Settings.NotifyEmail, subject, message);
    }
}
