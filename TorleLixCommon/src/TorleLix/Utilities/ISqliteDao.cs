/*
 * Store contract for account, guild and runtime data, together with a process-wide Instance
 * accessor that every caller shares.
 */
using System;
using System.Collections.Generic;
using TorleLix.Common;

namespace TorleLix.Utilities;

public interface ISqliteDao
{
    /// <summary>
    /// The choice is made once, on the first read of Instance, from the UseCaching setting at that
    /// moment; later changes to the setting do not switch the implementation, and every caller
    /// shares the one object.
    /// </summary>
    private static readonly Lazy<ISqliteDao> _instance = new(() =>
    {
        return GlobalSettings.Settings.UseCaching
            ? new CachedSqliteDao()
            : new SqliteDao();
    });

    static ISqliteDao Instance => _instance.Value;

    void Close();

    int GetAverageGemLevel(string serverUrl, string accountName);

    AccountProgress[] GetProgress(string serverUrl, string accountName);

    string GetRuntimeInfo(string name);

    List<GuildMessage> LoadGuildMessages(string serverUrl, string guildName);

    void Open();

    void SaveGuildMessages(string serverUrl, string guildName, IEnumerable<GuildMessage> messages);

    void SaveProgress(string serverUrl, string guildName, string accountName, long? XP, int? level, int? petLevel, int? dungeonLevel, long? attributes, long? honor, int? fortressHonor);

    void SetRuntimeInfo(string name, string info);

    int UpdateAverageGemLevel(string serverUrl, Account account, int gemlevel, int gemMineLevel);

    int GetLastEnteredDungeonPos(string serverUrl, string accountName);

    void SetLastEnteredDungeonPos(string serverUrl, string accountName, int dungeon);

    Tuple<DateTime, int> GetDismantledItemCount(string serverUrl, string accountName);

    void SetDismantledItemCount(string serverUrl, string accountName, DateTime lastSet, int count);

    void SetLastBrowsedBottles(string serverUrl, string accountName, DateTime lastSet);

    DateTime GetLastBrowsedBottles(string serverUrl, string accountName);

    void SetBrowsingMoney(string serverUrl, string accountName, int moneyLeft);

    int GetBrowsingMoney(string serverUrl, string accountName);

    /// <summary>
    /// Callers may invoke this without knowing the implementation; the caching variant does nothing
    /// here.
    /// </summary>
    void Flush();
}
