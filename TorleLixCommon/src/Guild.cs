/*
 * A guild as the bot knows it: id, name, the next attack and defense with their opponents, the
 * planned raid, the hydra, the portal, the members and the chat. Guilds are shared per server and
 * name, so every account in a guild sees the same object. The own guild is read from the parts
 * Account passes on (owngroupsave, owngroupmembers, owngroupchat); another guild is looked up
 * with "GroupLookAt" (othergroupsave, othergroupmembers).
 *   group save: id/name/nextAttack/attackedId/attackedName/nextDefense/attackingId/attackingName/
 *               raid(1|0)/GuildRaidType/hydraPetId/portalStagesWon (times server unix seconds, 0 = none)
 *   members:    member save lists ("otherplayer" offsets) joined by ';'
 *   chat:       lines joined by ';', each time/sender/text
 * load and save keep the known guilds in Guilds.json in the application folder and their chat in
 * the database.
 */
using System.Text.Json;
using TorleLix.Utilities;

namespace TorleLix.Common;

public class Guild
{
    private const string FileName = "Guilds.json";

    /// <summary>
    /// The chat lines kept per guild, the newest ones.
    /// </summary>
    private const int MaxMessages = 500;

    private static readonly Lock KnownLock = new();
    private static readonly Dictionary<(string Server, string Name), Guild> Known = new();

    private readonly Lock _messageLock = new();
    private List<GuildMessage> _messages = [];
    private bool _messagesLoaded;

    private string _attackedName = "";
    private string _attackingName = "";

    private Guild(Server server, string name)
    {
        Server = server;
        Name = name;
    }

    public Server Server { get; }

    public long Id { get; private set; }

    public string Name { get; private set; }

    /// <summary>
    /// Start of the own guild's next attack or raid; in the past when none is planned.
    /// </summary>
    public DateTime NextFight { get; private set; }

    public DateTime NextDefense { get; private set; }

    /// <summary>
    /// The guild (or, for a raid, the raid) the next attack goes to; 0 when unknown.
    /// </summary>
    public long AttackedGuildID { get; private set; }

    public long AttackingGuildID { get; private set; }

    /// <summary>
    /// True when the planned attack is a raid.
    /// </summary>
    public bool IsRaid { get; private set; }

    public GuildRaidType NextRaid { get; private set; }

    /// <summary>
    /// Null for a raid or when no attack is planned.
    /// </summary>
    public Guild? AttackedGuild => IsRaid || AttackedGuildID <= 0 ? null : Other(_attackedName, AttackedGuildID);

    public Guild? AttackingGuild => AttackingGuildID <= 0 ? null : Other(_attackingName, AttackingGuildID);

    /// <summary>
    /// The guild's hydra; 0 when the guild has none.
    /// </summary>
    public long GuildPetID { get; private set; }

    public GuildPortal Portal { get; } = new();

    /// <summary>
    /// The guild's characters in fight order; empty until they have been read.
    /// </summary>
    public IReadOnlyList<Player> Members { get; private set; } = [];

    #region Known guilds

    private static Guild Get(Server server, string name)
    {
        lock (KnownLock)
        {
            var key = (server.Url, name.Trim().ToLowerInvariant());
            if (!Known.TryGetValue(key, out var guild))
            {
                guild = new Guild(server, name.Trim());
                Known[key] = guild;
            }

            return guild;
        }
    }

    /// <summary>
    /// The account's guild; null when the account is in none.
    /// </summary>
    public static Guild? OfAccount(Account acc) =>
        acc.Server == null || string.IsNullOrWhiteSpace(acc.GuildName) ? null : Get(acc.Server, acc.GuildName);

    /// <summary>
    /// The guild of that name on the server, as far as it is known; null for no name. Call
    /// update to read it from the server.
    /// </summary>
    public static Guild? GetOtherGuild(Server server, string name) =>
        server == null || string.IsNullOrWhiteSpace(name) ? null : Get(server, name);

    private Guild? Other(string name, long id)
    {
        if (string.IsNullOrWhiteSpace(name))
        {
            return null;
        }

        var guild = Get(Server, name);
        if (guild.Id == 0)
        {
            guild.Id = id;
        }

        return guild;
    }

    #endregion

    #region Fights

    /// <summary>
    /// Plans the guild's next raid.
    /// </summary>
    public static StartFightResult StartRaid(Account acc) => FightResult(acc.SendRaw("GroupRaidDeclare", ""));

    /// <summary>
    /// Plans an attack of the account's guild on the target guild.
    /// </summary>
    public static StartFightResult StartGuildFight(Guild target, Account acc) =>
        FightResult(acc.SendRaw("GroupAttackDeclare", target.Name.GetSFEncString()));

    /// <summary>
    /// The StartFightResult named after the server's error text ("guild not found",
    /// "GUILD_NOT_FOUND" and "ERR_GUILD_NOT_FOUND" all give ERR_GUILD_NOT_FOUND); ERR_UNKNOWN for
    /// any other error.
    /// </summary>
    private static StartFightResult FightResult(Response response)
    {
        if (!response.IsError)
        {
            return StartFightResult.Ok;
        }

        var name = new string(response.ErrorString.Trim().ToUpperInvariant().Select(c => char.IsLetterOrDigit(c) ? c : '_').ToArray());
        if (!name.StartsWith("ERR_"))
        {
            name = "ERR_" + name;
        }

        return Enum.TryParse<StartFightResult>(name, out var result) && Enum.IsDefined(result) ? result : StartFightResult.ERR_UNKNOWN;
    }

    #endregion

    #region Reading

    /// <summary>
    /// Reads the guild again: through a member's poll for a guild of one of the bot's accounts,
    /// otherwise with a look-up by any logged-in account on the server.
    /// </summary>
    public void update()
    {
        var accounts = Bot.CurrentBot.ThreadSafeAccounts.Where(a => a.IsLoggedIn && a.Server == Server).ToList();
        var member = accounts.FirstOrDefault(a => a.Guild == this);
        if (member != null)
        {
            member.update();
            return;
        }

        var asker = accounts.FirstOrDefault();
        if (asker == null)
        {
            Log.GeneralLog.writeLog($"No account on {Server.Url} is logged in to look up the guild {Name}", LogWeight.Debug, LogSource.Guild);
            return;
        }

        var response = asker.SendRaw("GroupLookAt", Name.GetSFEncString());
        if (response.IsError)
        {
            asker.Log.writeLog($"Could not look up the guild {Name}: {response.ErrorString}", LogWeight.Debug, LogSource.Guild);
            return;
        }

        if (response.TryGetPart("othergroupsave", out var save))
        {
            UpdateGroup(save);
        }

        if (response.TryGetPart("othergroupmembers", out var members))
        {
            UpdateMembers(members);
        }
    }

    public void UpdateGroup(string raw)
    {
        var data = SFTools.MakeList(raw);
        if (data.Count < 12)
        {
            throw new FormatException($"The guild part has {data.Count} values, 12 expected");
        }

        long Number(int index) => SFTools.ConvertToInt64(data[index]);

        Id = Number(0);
        var name = data[1].GetSFDecString();
        if (name.Length > 0)
        {
            Name = name;
        }

        NextFight = Server.GetLocalTime(Number(2));
        AttackedGuildID = Number(3);
        _attackedName = data[4].GetSFDecString();
        NextDefense = Server.GetLocalTime(Number(5));
        AttackingGuildID = Number(6);
        _attackingName = data[7].GetSFDecString();
        IsRaid = Number(8) == 1;
        NextRaid = (GuildRaidType)Number(9);
        GuildPetID = Number(10);
        Portal.Progress = (int)Number(11);
    }

    public void UpdateMembers(string raw)
    {
        Members = raw.Split(';', StringSplitOptions.RemoveEmptyEntries)
            .Select(record => (Player)new OtherPlayer(Server, SFTools.MakeList(record)))
            .ToList();
    }

    /// <summary>
    /// Adds the chat lines not known yet.
    /// </summary>
    public void UpdateChat(string raw)
    {
        var lines = raw.Split(';', StringSplitOptions.RemoveEmptyEntries)
            .Select(line => line.Split('/'))
            .Where(f => f.Length >= 3)
            .Select(f => new GuildMessage(SFTools.TimeReturnUnix2DateUtc(SFTools.ConvertToInt64(f[0])), f[1].GetSFDecString(), f[2].GetSFDecString()));
        lock (_messageLock)
        {
            LoadMessages();
            _messages = _messages.Union(lines).OrderBy(m => m.Time).TakeLast(MaxMessages).ToList();
        }
    }

    /// <summary>
    /// Reads the stored chat once, before the first new lines are added or the guild is loaded.
    /// </summary>
    private void LoadMessages()
    {
        if (_messagesLoaded)
        {
            return;
        }

        _messagesLoaded = true;
        try
        {
            _messages = _messages.Union(ISqliteDao.Instance.LoadGuildMessages(Server.Url, Name)).OrderBy(m => m.Time).ToList();
        }
        catch (Exception e)
        {
            Log.GeneralLog.writeLog($"Could not read the chat of the guild {Name}", LogWeight.Warn, LogSource.Guild, e);
        }
    }

    #endregion

    #region Persistence

    /// <summary>
    /// A known guild as Guilds.json keeps it.
    /// </summary>
    private sealed record Stored(string Server, long Id, string Name, DateTime NextFight, DateTime NextDefense,
        long AttackedGuildID, string AttackedName, long AttackingGuildID, string AttackingName, bool IsRaid,
        GuildRaidType NextRaid, long GuildPetID, int PortalProgress);

    /// <summary>
    /// Reads the known guilds and their chat.
    /// </summary>
    public static void load()
    {
        var file = Path.Combine(AppContext.BaseDirectory, FileName);
        if (!File.Exists(file))
        {
            return;
        }

        List<Stored>? stored;
        try
        {
            stored = JsonSerializer.Deserialize<List<Stored>>(File.ReadAllText(file));
        }
        catch (Exception e)
        {
            Log.GeneralLog.writeLog("Could not read " + FileName, LogWeight.Error, LogSource.Guild, e);
            return;
        }

        foreach (var s in stored ?? [])
        {
            if (Common.Server.FromAddress(s.Server) is not { } server || string.IsNullOrWhiteSpace(s.Name))
            {
                continue;
            }

            var guild = Get(server, s.Name);
            guild.Id = s.Id;
            guild.NextFight = s.NextFight;
            guild.NextDefense = s.NextDefense;
            guild.AttackedGuildID = s.AttackedGuildID;
            guild._attackedName = s.AttackedName;
            guild.AttackingGuildID = s.AttackingGuildID;
            guild._attackingName = s.AttackingName;
            guild.IsRaid = s.IsRaid;
            guild.NextRaid = s.NextRaid;
            guild.GuildPetID = s.GuildPetID;
            guild.Portal.Progress = s.PortalProgress;
            lock (guild._messageLock)
            {
                guild.LoadMessages();
            }
        }
    }

    /// <summary>
    /// Writes the known guilds and their chat.
    /// </summary>
    public static void save()
    {
        List<Guild> guilds;
        lock (KnownLock)
        {
            guilds = Known.Values.ToList();
        }

        try
        {
            var stored = guilds.Select(g => new Stored(g.Server.Url, g.Id, g.Name, g.NextFight, g.NextDefense, g.AttackedGuildID,
                g._attackedName, g.AttackingGuildID, g._attackingName, g.IsRaid, g.NextRaid, g.GuildPetID, g.Portal.Progress)).ToList();
            var file = Path.Combine(AppContext.BaseDirectory, FileName);
            File.WriteAllText(file + ".tmp", JsonSerializer.Serialize(stored));
            File.Move(file + ".tmp", file, true);
        }
        catch (Exception e)
        {
            Log.GeneralLog.writeLog("Could not write " + FileName, LogWeight.Error, LogSource.Guild, e);
        }

        foreach (var guild in guilds)
        {
            lock (guild._messageLock)
            {
                if (!guild._messagesLoaded || guild._messages.Count == 0)
                {
                    continue;
                }

                try
                {
                    ISqliteDao.Instance.SaveGuildMessages(guild.Server.Url, guild.Name, guild._messages);
                }
                catch (Exception e)
                {
                    Log.GeneralLog.writeLog($"Could not store the chat of the guild {guild.Name}", LogWeight.Warn, LogSource.Guild, e);
                }
            }
        }
    }

    #endregion
}
