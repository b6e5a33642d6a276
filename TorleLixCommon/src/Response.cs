/*
 * The server's answer to one command. The answer text is made of "key:value" parts joined by '&'
 * (keys compared without regard to case, the value is everything after the first ':'); an error
 * answer holds an "Error" part with the server's error text. Response keeps the parts for the
 * account, which applies the character state they carry, and reads the result of its own command
 * from them: the looked-up player, the dice prize, the gem-mine find, a mail text, a gamble and the
 * fight results (arena, fortress, dungeons, pets, guild fights). Fight results are built once, by
 * BuildResults or on first use; they log the fight and may send follow-up commands themselves, so
 * the account builds them after it has applied the state parts.
 */
namespace TorleLix.Common;

public class Response
{
    // Part keys of the command results read here.
    private const string ErrorKey = "Error";
    private const string OtherPlayerKey = "otherplayer";
    private const string DiceRewardKey = "dicereward";
    private const string GemStoneFoundKey = "gemstonefound";
    private const string MessageTextKey = "messagetext";
    private const string GambleGoldKey = "gamblegoldvalue";
    private const string GambleCoinsKey = "gamblecoinvalue";
    private const string FightRewardKey = "fightreward";
    private const string FightLogKey = "fightlog";
    private const string GuildFightLogKey = "guildfightlog";

    private readonly Dictionary<string, string> _parts = new(StringComparer.OrdinalIgnoreCase);
    private readonly Lazy<OtherPlayer?> _otherPlayer;
    private List<BaseResponse>? _results;

    public Response(Account acc, ICommand cmd, string raw)
    {
        Account = acc;
        Command = cmd;

        // A later part with the same key replaces an earlier one.
        foreach (var part in (raw ?? "").Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            var colon = part.IndexOf(':');
            var key = (colon < 0 ? part : part[..colon]).Trim();
            if (key.Length > 0)
                _parts[key] = colon < 0 ? "" : part[(colon + 1)..];
        }

        _otherPlayer = new Lazy<OtherPlayer?>(() =>
            TryGetPart(OtherPlayerKey, out var data) ? new OtherPlayer(Account.Server, data.MakeList()) : null);
    }

    public Account Account { get; }

    public ICommand Command { get; }

    public bool TryGetPart(string key, out string value) => _parts.TryGetValue(key, out value!);

    public bool HasPart(string key) => _parts.ContainsKey(key);

    #region Errors

    public bool IsError => HasPart(ErrorKey);

    public bool IsSuccess => !IsError;

    /// <summary>
    /// The server's error text as sent, "" for an answer without error.
    /// </summary>
    public string ErrorString => TryGetPart(ErrorKey, out var text) ? text : "";

    /// <summary>
    /// The ERR_ member named after the error text: "INVENTORY_FULL", "inventory full" and
    /// "ERR_INVENTORY_FULL" all give ERR_INVENTORY_FULL; a member ERR_A_OR_B is named by A or B
    /// ("LOGIN_FAILED" gives ERR_LOGIN_FAILED_OR_PLAYERNOTFOUND). An error without such a member is
    /// Unknown, an answer without error None.
    /// </summary>
    public ResponseType ErrorType
    {
        get
        {
            if (!IsError)
                return ResponseType.None;

            var name = new string(ErrorString.Trim().ToUpperInvariant().Select(c => char.IsLetterOrDigit(c) ? c : '_').ToArray());
            if (!name.StartsWith("ERR_"))
                name = "ERR_" + name;
            return Enum.GetValues<ResponseType>().FirstOrDefault(t => t.ToString() == name || t.ToString().StartsWith("ERR_")
                && t.ToString()[4..].Split("_OR_").Contains(name[4..]), ResponseType.Unknown);
        }
    }

    #endregion

    #region Command results

    /// <summary>
    /// The player looked up by a CharacterCommand, null when the answer holds none.
    /// </summary>
    public OtherPlayer? OtherPlayer => _otherPlayer.Value;

    /// <summary>
    /// The prize of a dice roll ("face/amount"), null when the roll won nothing.
    /// </summary>
    public DiceReward? DiceReward
    {
        get
        {
            if (!TryGetPart(DiceRewardKey, out var raw))
                return null;
            var values = raw.MakeList();
            return new DiceReward
            {
                Type = (DiceType)SFTools.ConvertToInt32(values[0]),
                Amount = values.Count > 1 ? SFTools.ConvertToInt64(values[1]) : 0,
            };
        }
    }

    /// <summary>
    /// What a finished gem search found: the 1-based bag slot of the item, -1 for a dungeon key,
    /// 0 when unknown; null when the answer says nothing about it.
    /// </summary>
    public int? gemMineResult => TryGetPart(GemStoneFoundKey, out var raw) ? SFTools.ConvertToInt32(raw) : null;

    /// <summary>
    /// The text of a read mail, decoded; null when the answer holds none.
    /// </summary>
    public string? viewMail => TryGetPart(MessageTextKey, out var raw) ? raw.GetSFDecString() : null;

    /// <summary>
    /// Whether a bet was won (the answer tells the amount won, 0 or less for a loss); null when the
    /// answer holds no gamble.
    /// </summary>
    public bool? wonGamble =>
        TryGetPart(GambleGoldKey, out var raw) || TryGetPart(GambleCoinsKey, out raw)
            ? SFTools.ConvertToInt64(raw) > 0
            : null;

    public T? getResponse<T>() where T : BaseResponse => BuildResults().OfType<T>().FirstOrDefault();

    public bool hasResponse<T>() where T : BaseResponse => BuildResults().OfType<T>().Any();

    /// <summary>
    /// Builds the fight results of the answer once; later calls return the same results.
    /// </summary>
    public IReadOnlyList<BaseResponse> BuildResults()
    {
        if (_results != null)
            return _results;

        _results = [];
        if (IsError)
            return _results;

        var rounds = TryGetPart(FightLogKey, out var log) ? ParseRounds(log) : [];
        if (Command is ReliveGuildFightCommand)
        {
            if (TryGetPart(GuildFightLogKey, out var guildLog))
                _results.Add(new GuildFightResponse(Account, Command, ParseRounds(guildLog)));
            return _results;
        }

        if (!TryGetPart(FightRewardKey, out var rewardText))
            return _results;
        var reward = new BattleReward(rewardText, Account.Server);

        // Every fight result but the pet duel reads the rounds, so those need at least one.
        switch (Command)
        {
            case PetPVPFightCommand:
                _results.Add(new PetFightResponse(reward, Account, rounds.FirstOrDefault()?.Foe.getName() ?? "", Command));
                break;
            case PetDungeonFightCommand when rounds.Length > 0:
                _results.Add(new PetDungeonFightResponse(reward, rounds, Account, Command));
                break;
            case EnterBaseDungeonCommand dungeonCommand when rounds.Length > 0:
                _results.Add(new MainDungeonFightResponse(reward, rounds, Account, dungeonCommand));
                break;
            case AttackCommand or FortressStartPlayerFightCommand when rounds.Length > 0:
                _results.Add(new ArenaResponse(reward, rounds, Account, false, Command));
                break;
            case ReliveFightCommand when rounds.Length > 0:
                _results.Add(new ArenaResponse(reward, rounds, Account, true, Command));
                break;
        }

        return _results;
    }

    #endregion

    #region Fight log

    /// <summary>
    /// Rounds are separated by ';', their fields by '/': your fighter's name, life before and after
    /// the round, the foe's name, life before and after, the foe's and your damage kind. Names are
    /// in the escape code. Your fighter is the pet of a pet dungeon command, or else the account or
    /// one of its companions found by name; every other fighter becomes a monster with that name and
    /// its first life, one per name.
    /// </summary>
    private FightRound[] ParseRounds(string log)
    {
        var others = new Dictionary<string, IFighter>();

        IFighter Fighter(string name, long life, bool you)
        {
            if (you && Command is PetDungeonFightCommand petCommand)
                return petCommand.Pet;
            if (you && Account.Name == name)
                return Account;
            if (you && new[] { Account.CompanionWarrior, Account.CompanionMage, Account.CompanionScout }
                    .FirstOrDefault(c => c != null && c.getName() == name) is { } companion)
                return companion;
            if (!others.TryGetValue(name, out var fighter))
                others[name] = fighter = new Monster { Name = name, Life = life };
            return fighter;
        }

        var rounds = new List<FightRound>();
        foreach (var round in log.Split(';', StringSplitOptions.RemoveEmptyEntries))
        {
            var f = round.Split('/');
            if (f.Length < 8)
                continue;
            var yourStart = SFTools.ConvertToInt64(f[1]);
            var foeStart = SFTools.ConvertToInt64(f[4]);
            rounds.Add(new FightRound(
                Fighter(f[0].GetSFDecString(), yourStart, true), yourStart, SFTools.ConvertToInt64(f[2]),
                Fighter(f[3].GetSFDecString(), foeStart, false), foeStart, SFTools.ConvertToInt64(f[5]),
                (DamageType)SFTools.ConvertToInt32(f[6]), (DamageType)SFTools.ConvertToInt32(f[7])));
        }

        return rounds.ToArray();
    }

    #endregion
}
