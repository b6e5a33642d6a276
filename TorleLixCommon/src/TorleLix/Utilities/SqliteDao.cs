/*
 * The local store: an SQLite database (TorleLix.db in the application folder, write-ahead log)
 * holding runtime info, per-character values (dungeon position, dismantled items, bottle
 * browsing), the gems found per gem mine level, one progress snapshot per character and day, and
 * the guild messages. Server, character and guild names are compared without case. Every call uses
 * its own pooled connection, so the store may be used from any thread; Open creates the schema and
 * may be called again, and a call made before Open opens the store itself.
 */
using System.Globalization;
using Microsoft.Data.Sqlite;
using TorleLix.Common;

namespace TorleLix.Utilities;

public class SqliteDao : ISqliteDao
{
    private const string DB_FILE_NAME = "TorleLix.db";

    private const string SCHEMA = """
        CREATE TABLE IF NOT EXISTS runtime_info (
            name TEXT NOT NULL COLLATE NOCASE PRIMARY KEY,
            info TEXT);
        CREATE TABLE IF NOT EXISTS account_values (
            server TEXT NOT NULL COLLATE NOCASE,
            account TEXT NOT NULL COLLATE NOCASE,
            name TEXT NOT NULL COLLATE NOCASE,
            value,
            PRIMARY KEY (server, account, name));
        CREATE TABLE IF NOT EXISTS gem_levels (
            server TEXT NOT NULL COLLATE NOCASE,
            account TEXT NOT NULL COLLATE NOCASE,
            gem_mine_level INTEGER NOT NULL,
            gem_level INTEGER NOT NULL);
        CREATE INDEX IF NOT EXISTS gem_levels_account ON gem_levels (server, account);
        CREATE TABLE IF NOT EXISTS progress (
            server TEXT NOT NULL COLLATE NOCASE,
            account TEXT NOT NULL COLLATE NOCASE,
            day TEXT NOT NULL,
            guild TEXT,
            start_time TEXT NOT NULL,
            end_time TEXT NOT NULL,
            xp INTEGER,
            level INTEGER,
            pet_level INTEGER,
            dungeon_level INTEGER,
            attributes INTEGER,
            honor INTEGER,
            fortress_honor INTEGER,
            PRIMARY KEY (server, account, day));
        CREATE TABLE IF NOT EXISTS guild_messages (
            server TEXT NOT NULL COLLATE NOCASE,
            guild TEXT NOT NULL COLLATE NOCASE,
            position INTEGER NOT NULL,
            message TEXT NOT NULL,
            PRIMARY KEY (server, guild, position));
        """;

    // Names of the per-character values in account_values.
    private const string LAST_DUNGEON_POS = "LAST_DUNGEON_POS";
    private const string DISMANTLED_DATE = "DISMANTLED_DATE";
    private const string DISMANTLED_COUNT = "DISMANTLED_COUNT";
    private const string LAST_BROWSED_BOTTLES = "LAST_BROWSED_BOTTLES";
    private const string BROWSING_MONEY = "BROWSING_MONEY";

    private readonly string _connectionString;
    private readonly Lock _openLock = new();
    private volatile bool _isOpen;

    public SqliteDao()
    {
        _connectionString = new SqliteConnectionStringBuilder
        {
            DataSource = Path.Combine(AppContext.BaseDirectory, DB_FILE_NAME),
            Mode = SqliteOpenMode.ReadWriteCreate,
            Pooling = true,
            DefaultTimeout = 30
        }.ToString();
    }

    public void Open()
    {
        lock (_openLock)
        {
            if (_isOpen)
                return;

            using var connection = new SqliteConnection(_connectionString);
            connection.Open();
            using (var journal = command(connection, "PRAGMA journal_mode=WAL;"))
                journal.ExecuteNonQuery();
            using (var schema = command(connection, SCHEMA))
                schema.ExecuteNonQuery();
            _isOpen = true;
        }
    }

    public void Close()
    {
        lock (_openLock)
        {
            if (!_isOpen)
                return;

            using (var connection = new SqliteConnection(_connectionString))
            {
                connection.Open();
                using var checkpoint = command(connection, "PRAGMA wal_checkpoint(TRUNCATE);");
                checkpoint.ExecuteNonQuery();
                // Releases the pooled handles of this database, so the file is no longer held.
                SqliteConnection.ClearPool(connection);
            }
            _isOpen = false;
        }
    }

    /// <summary>
    /// Writes the committed changes from the write-ahead log into the database file.
    /// </summary>
    public void Flush()
    {
        using var connection = connect();
        using var checkpoint = command(connection, "PRAGMA wal_checkpoint(PASSIVE);");
        checkpoint.ExecuteNonQuery();
    }

    /// <summary>
    /// The average level of the gems recorded for the character at its highest recorded gem mine
    /// level, or 0 when none is recorded.
    /// </summary>
    public int GetAverageGemLevel(string serverUrl, string accountName)
    {
        var average = scalar("""
            SELECT CAST(AVG(gem_level) AS INTEGER) FROM gem_levels
            WHERE server = $server AND account = $account
              AND gem_mine_level = (SELECT MAX(gem_mine_level) FROM gem_levels WHERE server = $server AND account = $account);
            """, ("$server", key(serverUrl)), ("$account", key(accountName)));
        return average == null ? 0 : Convert.ToInt32(average);
    }

    /// <summary>
    /// Records a gem of the given level at the given gem mine level and returns the new average at
    /// that level. Gems recorded at another gem mine level are dropped, since they no longer tell
    /// what the mine yields.
    /// </summary>
    public int UpdateAverageGemLevel(string serverUrl, Account account, int gemlevel, int gemMineLevel)
    {
        var parameters = new (string, object?)[]
        {
            ("$server", key(serverUrl)), ("$account", key(account.Name)), ("$mine", gemMineLevel), ("$gem", gemlevel)
        };

        using var connection = connect();
        using var transaction = connection.BeginTransaction();
        using (var delete = command(connection, "DELETE FROM gem_levels WHERE server = $server AND account = $account AND gem_mine_level <> $mine;", parameters))
            delete.ExecuteNonQuery();
        using (var insert = command(connection, "INSERT INTO gem_levels (server, account, gem_mine_level, gem_level) VALUES ($server, $account, $mine, $gem);", parameters))
            insert.ExecuteNonQuery();
        object? average;
        using (var select = command(connection, "SELECT CAST(AVG(gem_level) AS INTEGER) FROM gem_levels WHERE server = $server AND account = $account AND gem_mine_level = $mine;", parameters))
            average = select.ExecuteScalar();
        transaction.Commit();

        return average is null or DBNull ? 0 : Convert.ToInt32(average);
    }

    public int GetLastEnteredDungeonPos(string serverUrl, string accountName)
    {
        var value = getValue(serverUrl, accountName, LAST_DUNGEON_POS);
        return value == null ? 0 : Convert.ToInt32(value);
    }

    public void SetLastEnteredDungeonPos(string serverUrl, string accountName, int dungeon)
    {
        using var connection = connect();
        setValue(connection, serverUrl, accountName, LAST_DUNGEON_POS, dungeon);
    }

    /// <summary>
    /// The character's daily snapshots, oldest first. Each holds the totals of its last save
    /// that day in the "gained" fields; StartTime and EndTime are the first and the last save of
    /// that day.
    /// </summary>
    public AccountProgress[] GetProgress(string serverUrl, string accountName)
    {
        using var connection = connect();
        using var select = command(connection, """
            SELECT start_time, end_time, xp, level, pet_level, dungeon_level, attributes, honor, fortress_honor
            FROM progress WHERE server = $server AND account = $account ORDER BY end_time;
            """, ("$server", key(serverUrl)), ("$account", key(accountName)));
        using var reader = select.ExecuteReader();

        var result = new List<AccountProgress>();
        while (reader.Read())
        {
            result.Add(new AccountProgress
            {
                StartTime = reader.GetDateTime(0),
                EndTime = reader.GetDateTime(1),
                Xp = reader.IsDBNull(2) ? 0 : reader.GetInt64(2),
                AccountLevelGained = reader.IsDBNull(3) ? 0 : reader.GetInt32(3),
                PetLevelGained = reader.IsDBNull(4) ? 0 : reader.GetInt32(4),
                DungeonLevelFinished = reader.IsDBNull(5) ? 0 : reader.GetInt32(5),
                AttributeLevelBought = reader.IsDBNull(6) ? 0 : reader.GetInt64(6),
                HonorGained = reader.IsDBNull(7) ? 0 : reader.GetInt64(7),
                FortressHonorGained = reader.IsDBNull(8) ? 0 : reader.GetInt32(8)
            });
        }
        return result.ToArray();
    }

    /// <summary>
    /// Stores the totals as today's snapshot of the character. A later save on the same day
    /// replaces the values it knows; a value it does not know (null) keeps the earlier one.
    /// </summary>
    public void SaveProgress(string serverUrl, string guildName, string accountName, long? XP, int? level, int? petLevel, int? dungeonLevel, long? attributes, long? honor, int? fortressHonor)
    {
        var now = DateTime.Now;
        using var connection = connect();
        using var upsert = command(connection, """
            INSERT INTO progress (server, account, day, guild, start_time, end_time, xp, level, pet_level, dungeon_level, attributes, honor, fortress_honor)
            VALUES ($server, $account, $day, $guild, $now, $now, $xp, $level, $pet_level, $dungeon_level, $attributes, $honor, $fortress_honor)
            ON CONFLICT (server, account, day) DO UPDATE SET
                guild = COALESCE(excluded.guild, guild),
                end_time = excluded.end_time,
                xp = COALESCE(excluded.xp, xp),
                level = COALESCE(excluded.level, level),
                pet_level = COALESCE(excluded.pet_level, pet_level),
                dungeon_level = COALESCE(excluded.dungeon_level, dungeon_level),
                attributes = COALESCE(excluded.attributes, attributes),
                honor = COALESCE(excluded.honor, honor),
                fortress_honor = COALESCE(excluded.fortress_honor, fortress_honor);
            """,
            ("$server", key(serverUrl)), ("$account", key(accountName)),
            ("$day", now.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)), ("$guild", guildName), ("$now", now),
            ("$xp", XP), ("$level", level), ("$pet_level", petLevel), ("$dungeon_level", dungeonLevel),
            ("$attributes", attributes), ("$honor", honor), ("$fortress_honor", fortressHonor));
        upsert.ExecuteNonQuery();
    }

    /// <summary>
    /// The stored text, or "" when nothing is stored under the name.
    /// </summary>
    public string GetRuntimeInfo(string name)
    {
        return scalar("SELECT info FROM runtime_info WHERE name = $name;", ("$name", name))?.ToString() ?? "";
    }

    public void SetRuntimeInfo(string name, string info)
    {
        using var connection = connect();
        using var upsert = command(connection,
            "INSERT INTO runtime_info (name, info) VALUES ($name, $info) ON CONFLICT (name) DO UPDATE SET info = excluded.info;",
            ("$name", name), ("$info", info));
        upsert.ExecuteNonQuery();
    }

    public List<GuildMessage> LoadGuildMessages(string serverUrl, string guildName)
    {
        using var connection = connect();
        using var select = command(connection,
            "SELECT message FROM guild_messages WHERE server = $server AND guild = $guild ORDER BY position;",
            ("$server", key(serverUrl)), ("$guild", key(guildName)));
        using var reader = select.ExecuteReader();

        var messages = new List<GuildMessage>();
        while (reader.Read())
        {
            var message = JsonSerializer.Deserialize<GuildMessage>(reader.GetString(0));
            if (message != null)
                messages.Add(message);
        }
        return messages;
    }

    /// <summary>
    /// Replaces the stored messages of the guild with the given ones, keeping their order.
    /// </summary>
    public void SaveGuildMessages(string serverUrl, string guildName, IEnumerable<GuildMessage> messages)
    {
        using var connection = connect();
        using var transaction = connection.BeginTransaction();
        using (var delete = command(connection, "DELETE FROM guild_messages WHERE server = $server AND guild = $guild;",
                   ("$server", key(serverUrl)), ("$guild", key(guildName))))
            delete.ExecuteNonQuery();

        var position = 0;
        foreach (var message in messages)
        {
            using var insert = command(connection,
                "INSERT INTO guild_messages (server, guild, position, message) VALUES ($server, $guild, $position, $message);",
                ("$server", key(serverUrl)), ("$guild", key(guildName)), ("$position", position++),
                ("$message", JsonSerializer.Serialize(message)));
            insert.ExecuteNonQuery();
        }
        transaction.Commit();
    }

    /// <summary>
    /// The day the stored count belongs to and the count, or (DateTime.MinValue, 0) when none is
    /// stored.
    /// </summary>
    public Tuple<DateTime, int> GetDismantledItemCount(string serverUrl, string accountName)
    {
        var date = getValue(serverUrl, accountName, DISMANTLED_DATE);
        var count = getValue(serverUrl, accountName, DISMANTLED_COUNT);
        return new Tuple<DateTime, int>(
            date == null ? DateTime.MinValue : toDateTime(date),
            count == null ? 0 : Convert.ToInt32(count));
    }

    public void SetDismantledItemCount(string serverUrl, string accountName, DateTime lastSet, int count)
    {
        using var connection = connect();
        using var transaction = connection.BeginTransaction();
        setValue(connection, serverUrl, accountName, DISMANTLED_DATE, lastSet);
        setValue(connection, serverUrl, accountName, DISMANTLED_COUNT, count);
        transaction.Commit();
    }

    public void SetLastBrowsedBottles(string serverUrl, string accountName, DateTime lastSet)
    {
        using var connection = connect();
        setValue(connection, serverUrl, accountName, LAST_BROWSED_BOTTLES, lastSet);
    }

    /// <summary>
    /// DateTime.MinValue when the character never browsed.
    /// </summary>
    public DateTime GetLastBrowsedBottles(string serverUrl, string accountName)
    {
        var value = getValue(serverUrl, accountName, LAST_BROWSED_BOTTLES);
        return value == null ? DateTime.MinValue : toDateTime(value);
    }

    public void SetBrowsingMoney(string serverUrl, string accountName, int moneyLeft)
    {
        using var connection = connect();
        setValue(connection, serverUrl, accountName, BROWSING_MONEY, moneyLeft);
    }

    public int GetBrowsingMoney(string serverUrl, string accountName)
    {
        var value = getValue(serverUrl, accountName, BROWSING_MONEY);
        return value == null ? 0 : Convert.ToInt32(value);
    }

    /// <summary>
    /// Names are stored lower-cased (beyond ASCII, which COLLATE NOCASE alone does not fold).
    /// </summary>
    private static string key(string name) => (name ?? "").ToLowerInvariant();

    private static DateTime toDateTime(object value)
        => value as DateTime? ?? DateTime.Parse(value.ToString()!, CultureInfo.InvariantCulture);

    private SqliteConnection connect()
    {
        if (!_isOpen)
            Open();

        var connection = new SqliteConnection(_connectionString);
        connection.Open();
        return connection;
    }

    private static SqliteCommand command(SqliteConnection connection, string sql, params (string Name, object? Value)[] parameters)
    {
        var cmd = connection.CreateCommand();
        cmd.CommandText = sql;
        foreach (var (name, value) in parameters)
        {
            if (sql.Contains(name))
                cmd.Parameters.AddWithValue(name, value ?? DBNull.Value);
        }
        return cmd;
    }

    private object? scalar(string sql, params (string, object?)[] parameters)
    {
        using var connection = connect();
        using var cmd = command(connection, sql, parameters);
        var result = cmd.ExecuteScalar();
        return result is DBNull ? null : result;
    }

    private object? getValue(string serverUrl, string accountName, string name)
        => scalar("SELECT value FROM account_values WHERE server = $server AND account = $account AND name = $name;",
            ("$server", key(serverUrl)), ("$account", key(accountName)), ("$name", name));

    private static void setValue(SqliteConnection connection, string serverUrl, string accountName, string name, object value)
    {
        using var upsert = command(connection, """
            INSERT INTO account_values (server, account, name, value) VALUES ($server, $account, $name, $value)
            ON CONFLICT (server, account, name) DO UPDATE SET value = excluded.value;
            """, ("$server", key(serverUrl)), ("$account", key(accountName)), ("$name", name), ("$value", value));
        upsert.ExecuteNonQuery();
    }
}
