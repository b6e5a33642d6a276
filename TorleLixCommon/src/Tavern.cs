/*
 * The tavern of one account: the three quests on offer, the beer allowance, happy hour, the
 * quest/expedition mode the server keeps for the character and the expeditions. Account applies
 * the server's parts through the Update methods:
 *   tavern      maxBeer/happyHour(1|0)/mode (0 quests, 1 expeditions, anything else: none)
 *   quests      three quest records joined by ';' (see Quest)
 *   expeditions offered expeditions joined by ';', each target/aluSeconds/location1/location2
 *   expedition  the running expedition (see Expedition), empty when none
 * Adventure time (ALU) and the beers drunk today are the account's values; the beers allowed
 * are the server's allowance within the account's beer settings. The actions send
 * their command and log a refusal; the new state comes with the answer.
 */
namespace TorleLix.Common;

public class Tavern(Account account)
{
    private Quest?[] _quests = [null, null, null];

    public Quest? Quest1 => _quests[0];
    public Quest? Quest2 => _quests[1];
    public Quest? Quest3 => _quests[2];

    /// <summary>
    /// The quests on offer, in tavern order; empty until the quests have been read.
    /// </summary>
    public Quest[] Quests => _quests.OfType<Quest>().ToArray();

    /// <summary>
    /// Adventure time left in minutes.
    /// </summary>
    public double CurrentALU => account.ALU;

    private int _serverMaxBeer;

    /// <summary>
    /// Beers the character may drink today: the server's allowance, limited by the account's beer
    /// setting, or by the event amount when that is larger and one of the listed events runs (the
    /// weekend counts as the event WeekEnds).
    /// </summary>
    public int MaxBeer
    {
        get
        {
            var settings = account.Settings;
            var events = settings.BuyBeerOnEventEvents;
            var weekend = account.Server.CurrentTime.DayOfWeek is DayOfWeek.Saturday or DayOfWeek.Sunday;
            var duringEvent = (account.Event & events) != Event.None || (weekend && events.HasFlag(Event.WeekEnds));
            return Math.Min(_serverMaxBeer, duringEvent ? Math.Max(settings.Beer, settings.BuyBeerEventAmount) : settings.Beer);
        }
    }

    public int UsedBeer => account.UsedBeer;

    public bool IsHappyHour { get; private set; }

    /// <summary>
    /// Quests or expeditions, as the server keeps it for the character; null when the server
    /// reports neither.
    /// </summary>
    public AdventureSetting? ExpeditionSetting { get; private set; }

    /// <summary>
    /// Null until the server has shown any expedition data.
    /// </summary>
    public ExpeditionCollection? Expeditions { get; private set; }

    #region Server parts

    public void UpdateTavern(string raw)
    {
        var data = SFTools.MakeList(raw);
        _serverMaxBeer = data.Count > 0 ? SFTools.ConvertToInt32(data[0]) : _serverMaxBeer;
        IsHappyHour = data.Count > 1 && data[1] == "1";
        ExpeditionSetting = (data.Count > 2 ? SFTools.ConvertToInt32(data[2], -1) : -1) switch
        {
            0 => AdventureSetting.Quest,
            1 => AdventureSetting.Expedition,
            _ => (AdventureSetting?)null
        };
    }

    public void UpdateQuests(string raw)
    {
        var records = raw.Split(';');
        _quests = Enumerable.Range(0, 3)
            .Select(i => i < records.Length ? Quest.Parse(i + 1, records[i], account.Server) : null)
            .ToArray();
    }

    public void UpdateExpeditions(string raw)
    {
        Expeditions ??= new ExpeditionCollection();
        Expeditions.Available = raw.Split(';', StringSplitOptions.RemoveEmptyEntries)
            .Select(record => SFTools.MakeIntList(record))
            .Where(values => values.Count >= 4)
            .Select(values => new AvailableExpedition
            {
                Target = (ExpeditionThing)values[0],
                AluSec = values[1],
                Location1 = (QuestLocation)values[2],
                Location2 = (QuestLocation)values[3]
            })
            .ToList();
    }

    public void UpdateExpedition(string raw)
    {
        Expeditions ??= new ExpeditionCollection();
        Expeditions.Active = Expedition.Parse(raw, account.Server);
    }

    #endregion

    #region Actions

    /// <summary>
    /// Starts the quest; false when the server refused it.
    /// </summary>
    public bool StartQuest(Quest quest)
    {
        var response = account.SendRaw("PlayerAdventureStart", quest.Index.ToString());
        if (response.IsError)
        {
            account.Log.writeLog($"Could not start quest {quest.Index}: {response.ErrorString}", LogWeight.Warn, LogSource.Tavern);
            return false;
        }

        return true;
    }

    public void buyBeer()
    {
        var response = account.SendRaw("PlayerBeerBuy", "");
        if (response.IsError)
        {
            account.Log.writeLog("Could not buy beer: " + response.ErrorString, LogWeight.Warn, LogSource.Tavern);
        }
    }

    /// <summary>
    /// Ends the running quest at once: free (during the skip sub-event), with an hourglass or with
    /// a mushroom.
    /// </summary>
    public void skipQuest(SkipType type) => Skip("PlayerAdventureSkip", type, "quest");

    /// <summary>
    /// Ends the running expedition wait at once, paid as with skipQuest.
    /// </summary>
    public void skipExpedition(SkipType type) => Skip("ExpeditionSkipWait", type, "expedition wait");

    private void Skip(string command, SkipType type, string what)
    {
        var payment = type switch
        {
            SkipType.None => "0",
            SkipType.Glass => "1",
            SkipType.Mushroom => "2",
            _ => throw new ArgumentOutOfRangeException(nameof(type))
        };
        var response = account.SendRaw(command, payment);
        if (response.IsError)
        {
            account.Log.writeLog($"Could not skip the {what}: {response.ErrorString}", LogWeight.Warn, LogSource.Tavern);
        }
        else
        {
            account.Log.writeLog($"Skipped the {what} ({type})", LogWeight.Info, LogSource.Tavern);
        }
    }

    /// <summary>
    /// Reloads the tavern from the server.
    /// </summary>
    public void update() => account.update();

    #endregion
}
