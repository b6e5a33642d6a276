/*
 * Wraps the one shared SqliteDao store with in-memory caches held per instance, for runtime info,
 * average gem level, last dungeon position, bottle-browse date and browse money. Getters check
 * their cache first; on a miss they read the store and remember the result. Setters update the
 * cache and then write through to the store. Most methods lowercase account or guild names before
 * building a cache key or calling the store. Progress, guild messages and dismantled-item counts
 * always go straight to the store.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using TorleLix.Common;

namespace TorleLix.Utilities;

public class CachedSqliteDao : ISqliteDao
{
    /// <summary>
    /// Runtime info cache, keyed by the plain name that SetRuntimeInfo and GetRuntimeInfo receive.
    /// </summary>
    private readonly ConcurrentDictionary<string, string> _runtimeData = new();
    /// <summary>
    /// Cache keys here and in the other account caches are server URL, a dash, then the lowercased
    /// account name, for example "s1.example-bob".
    /// </summary>
    private readonly ConcurrentDictionary<string, int> _gemData = new();
    private readonly ConcurrentDictionary<string, int> _dungeonData = new();

    /// <summary>
    /// Static, so every instance shares one store object, created on the first call that touches
    /// Dao.
    /// </summary>
    private static readonly Lazy<SqliteDao> dao = new(() => new SqliteDao());

    private static SqliteDao Dao => dao.Value;

    private readonly ConcurrentDictionary<string, DateTime> _browseDateData = new();
    private readonly ConcurrentDictionary<string, int> _browseGoldData = new();

    public void Close()
    {
        Dao.Close();
    }

    public int GetAverageGemLevel(string serverUrl, string accountName)
    {
        // Lowercasing here keeps "Bob" and "bob" on the same cache entry and the same store row.
        accountName = accountName.ToLower();

        var key = serverUrl + "-" + accountName;
        if (_gemData.TryGetValue(key, out var value))
        {
            return value;
        }

        // Cache miss: two threads missing together may both read the store, and the indexer keeps
        // whichever value is written last.
        value = Dao.GetAverageGemLevel(serverUrl, accountName);
        _gemData[key] = value;
        return value;
    }

    public int GetLastEnteredDungeonPos(string serverUrl, string accountName)
    {
        accountName = accountName.ToLower();

        var key = serverUrl + "-" + accountName;
        if (_dungeonData.TryGetValue(key, out var value))
        {
            return value;
        }

        value = Dao.GetLastEnteredDungeonPos(serverUrl, accountName);
        _dungeonData[key] = value;
        return value;
    }

    public AccountProgress[] GetProgress(string serverUrl, string accountName)
    {
        accountName = accountName.ToLower();
        // Not cached, so every call reads the store and sees progress saved by any instance.
        return Dao.GetProgress(serverUrl, accountName);
    }

    public string GetRuntimeInfo(string name)
    {
        if (_runtimeData.TryGetValue(name, out var info))
        {
            return info;
        }

        info = Dao.GetRuntimeInfo(name);
        _runtimeData[name] = info;
        return info;
    }

    public List<GuildMessage> LoadGuildMessages(string serverUrl, string guildName)
    {
        guildName = guildName.ToLower();
        return Dao.LoadGuildMessages(serverUrl, guildName);
    }

    public void Open()
    {
        Dao.Open();
    }

    public void SaveGuildMessages(string serverUrl, string guildName, IEnumerable<GuildMessage> messages)
    {
        guildName = guildName.ToLower();
        Dao.SaveGuildMessages(serverUrl, guildName, messages);
    }

    public void SaveProgress(string serverUrl, string guildName, string accountName, long? XP, int? level, int? petLevel, int? dungeonLevel, long? attributes, long? honor, int? fortressHonor)
    {
        accountName = accountName.ToLower();
        Dao.SaveProgress(serverUrl, guildName, accountName, XP, level, petLevel, dungeonLevel, attributes, honor, fortressHonor);
    }

    public void SetLastEnteredDungeonPos(string serverUrl, string accountName, int dungeon)
    {
        accountName = accountName.ToLower();

        var key = serverUrl + "-" + accountName;
        // The cache is written before the store, so this instance serves the new value even before
        // the store write returns.
        _dungeonData[key] = dungeon;
        Dao.SetLastEnteredDungeonPos(serverUrl, accountName, dungeon);
    }

    public void SetRuntimeInfo(string name, string info)
    {
        _runtimeData[name] = info;
        // The store write runs on a new thread, so this method returns before the value is
        // persisted, while the cache already serves it. Each write stores the cached value, so
        // the newest value is stored last whatever order the threads run in.
        new Thread(() => { lock (_runtimeData) Dao.SetRuntimeInfo(name, _runtimeData[name]); }).Start();
    }

    public int UpdateAverageGemLevel(string serverUrl, Account account, int gemlevel, int gemMineLevel)
    {
        // The store computes the new average, and the cache stores that returned value rather than
        // the gemlevel argument.
        var level = Dao.UpdateAverageGemLevel(serverUrl, account, gemlevel, gemMineLevel);

        var key = serverUrl + "-" + account.Name.ToLower();
        _gemData[key] = level;
        return level;
    }

    public Tuple<DateTime, int> GetDismantledItemCount(string serverUrl, string accountName)
    {
        return Dao.GetDismantledItemCount(serverUrl, accountName.ToLower());
    }

    public void SetDismantledItemCount(string serverUrl, string accountName, DateTime lastSet, int count)
    {
        Dao.SetDismantledItemCount(serverUrl, accountName.ToLower(), lastSet, count);
    }

    public DateTime GetLastBrowsedBottles(string serverUrl, string accountName)
    {
        accountName = accountName.ToLower();
        var key = serverUrl + "-" + accountName;
        if (_browseDateData.TryGetValue(key, out var value))
        {
            return value;
        }

        value = Dao.GetLastBrowsedBottles(serverUrl, accountName);
        _browseDateData[key] = value;
        return value;
    }

    public void SetLastBrowsedBottles(string serverUrl, string accountName, DateTime lastSet)
    {
        accountName = accountName.ToLower();
        var key = serverUrl + "-" + accountName;
        _browseDateData[key] = lastSet;

        Dao.SetLastBrowsedBottles(serverUrl, accountName, lastSet);
    }

    public int GetBrowsingMoney(string serverUrl, string accountName)
    {
        accountName = accountName.ToLower();

        var key = serverUrl + "-" + accountName;
        if (_browseGoldData.TryGetValue(key, out var value))
        {
            return value;
        }

        value = Dao.GetBrowsingMoney(serverUrl, accountName);
        _browseGoldData[key] = value;
        return value;
    }

    public void SetBrowsingMoney(string serverUrl, string accountName, int moneyLeft)
    {
        accountName = accountName.ToLower();

        var key = serverUrl + "-" + accountName;
        _browseGoldData[key] = moneyLeft;

        Dao.SetBrowsingMoney(serverUrl, accountName, moneyLeft);
    }

    /// <summary>
    /// Empty: every setter already writes through to the store, so nothing is held back for a
    /// flush.
    /// </summary>
    public void Flush()
    {
    }
}
