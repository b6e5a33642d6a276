/*
 * One of the three tavern quests on offer: duration, gold, experience, where it leads, whether it
 * is a red (special) quest, whether its monster is already in the scrapbook, and the item it
 * gives. Read from one record of the server's "quests" part:
 * durationSeconds/silver/experience/location/red/monsterInAlbum/item (Item.PARSE_LEN fields).
 * The ratios are per minute of quest time.
 */
namespace TorleLix.Common;

public class Quest
{
    private const int ItemOffset = 6;

    private Quest(int index, List<string> data, Server server)
    {
        Index = index;
        Duration = SFTools.ConvertToInt32(data[0]);
        Gold = SFTools.ConvertToInt64(data[1]) / 100;
        Experience = SFTools.ConvertToInt64(data[2]);
        QuestLocation = data.Count > 3 ? (QuestLocation)SFTools.ConvertToInt32(data[3]) : QuestLocation.None;
        RedQuest = data.Count > 4 && data[4] == "1";
        hasAlbumMonster = data.Count > 5 && data[5] == "1";
        var item = data.Count >= ItemOffset + Item.PARSE_LEN ? Item.parseItem(data, ItemOffset, server) : null;
        Item = item == null || item.Position == ItemType.None ? null : item;
    }

    /// <summary>
    /// Position in the tavern, 1 to 3.
    /// </summary>
    public int Index { get; }

    /// <summary>
    /// Seconds.
    /// </summary>
    public int Duration { get; }

    public long Gold { get; }

    public long Experience { get; }

    public double GoldRatio => Duration > 0 ? Gold / (Duration / 60.0) : Gold;

    public double ExperienceRatio => Duration > 0 ? Experience / (Duration / 60.0) : Experience;

    /// <summary>
    /// The item the quest gives; null for none.
    /// </summary>
    public Item? Item { get; }

    public bool RedQuest { get; }

    /// <summary>
    /// True when the quest's monster is already in the scrapbook.
    /// </summary>
    public bool hasAlbumMonster { get; }

    public QuestLocation QuestLocation { get; }

    public string QuestLocationString() => QuestLocation.ToLocalizedString();

    /// <summary>
    /// The quest of one record, or null for an empty record (no quest at that place).
    /// </summary>
    internal static Quest? Parse(int index, string record, Server server)
    {
        var data = record.Split('/').ToList();
        return data.Count < 3 || SFTools.ConvertToInt32(data[0]) <= 0 ? null : new Quest(index, data, server);
    }
}
