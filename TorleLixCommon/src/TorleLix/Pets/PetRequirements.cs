/*
 * What must hold for a findable pet to turn up at the end of a quest: the quest's place, and the
 * time of day, weekday, season, calendar day and event at the moment it ends (on the server's
 * clock), plus a state of the character's progress. A condition left at None asks nothing. Pets
 * found somewhere other than on a quest are never met by a quest.
 */
using TorleLix.Common;

namespace TorleLix.Pets;

public class PetRequirements(Account account, Daytime daytime, Event @event, Weekday weekday, Season season,
    SpecialDate specialDate, SpecialSituation specialSituation, QuestLocation location, FindLocation findLocation)
{
    /// <summary>
    /// Day runs from 06:00 to 18:00 server time, night is the rest.
    /// </summary>
    private static readonly TimeSpan DayStart = TimeSpan.FromHours(6), DayEnd = TimeSpan.FromHours(18);

    public bool requirementsMet(DateTime questFinish, QuestLocation loc)
    {
        if (findLocation != FindLocation.Quest)
            return false;
        if (location != QuestLocation.None && location != loc)
            return false;

        var serverTime = account?.Server != null ? questFinish.Subtract(account.Server.TimeDiff) : questFinish;
        return DaytimeMet(serverTime) && WeekdayMet(serverTime) && SeasonMet(serverTime) && SpecialDateMet(serverTime)
               && (@event == Event.None || account != null && account.Event.HasFlag(@event))
               && SpecialSituationMet(serverTime);
    }

    private bool DaytimeMet(DateTime time) => daytime switch
    {
        Daytime.Day => time.TimeOfDay >= DayStart && time.TimeOfDay < DayEnd,
        Daytime.Night => time.TimeOfDay < DayStart || time.TimeOfDay >= DayEnd,
        _ => true
    };

    private bool WeekdayMet(DateTime time) => weekday switch
    {
        Weekday.None => true,
        // Weekday counts from Monday = 1, DayOfWeek from Sunday = 0.
        _ => (int)time.DayOfWeek == (int)weekday % 7
    };

    private bool SeasonMet(DateTime time) => season switch
    {
        Season.Spring => time.Month is >= 3 and <= 5,
        Season.Summer => time.Month is >= 6 and <= 8,
        Season.Autumn => time.Month is >= 9 and <= 11,
        Season.Winter => time.Month is 12 or 1 or 2,
        Season.ChristmasDecember => time.Month == 12,
        _ => true
    };

    private bool SpecialDateMet(DateTime time)
    {
        var day = time.Date;
        var easter = EasterSunday(day.Year);
        return specialDate switch
        {
            // The day the character was registered is not in the data the bot reads, so a
            // birthday pet is never expected.
            SpecialDate.Birthday => false,
            SpecialDate.Eastern => day == easter || day == easter.AddDays(1),
            SpecialDate.Pentecost => day == easter.AddDays(49) || day == easter.AddDays(50),
            SpecialDate.FirstOfApril => day.Month == 4 && day.Day == 1,
            SpecialDate.ValentinesDay => day.Month == 2 && day.Day == 14,
            SpecialDate.SilvesterOrNewYear => day.Month == 12 && day.Day == 31 || day.Month == 1 && day.Day == 1,
            SpecialDate.Friday13 => day.DayOfWeek == DayOfWeek.Friday && day.Day == 13,
            SpecialDate.Halloween => day.Month == 10 && day.Day == 31,
            _ => true
        };
    }

    /// <summary>
    /// The dungeon, fortress and midnight conditions are checked against the account's state. How
    /// strong pets, guild, arena standing or fortress must be (and the guild's aura) is not known to
    /// the bot, so those conditions do not rule a quest out.
    /// </summary>
    private bool SpecialSituationMet(DateTime time)
    {
        var dungeons = account?.DungeonCollection;
        return specialSituation switch
        {
            SpecialSituation.OsterosDone => dungeons?[DungeonType.Osteros]?.Completed == true,
            SpecialSituation.TowerDone => dungeons?[DungeonType.Tower]?.Completed == true,
            SpecialSituation.FinishedDungeonPortal => dungeons?[DungeonType.Portal]?.Completed == true,
            SpecialSituation.ShadowDone => dungeons != null && dungeons.Dungeons.Values
                .Where(d => d.SideType == DungeonSideType.Shadow).All(d => d.Completed),
            SpecialSituation.GemMineMax => account?.Fortress?.Buildings[FortressBuildingType.GemMine].isMaxLevel == true,
            SpecialSituation.Midnight => time.Hour == 0,
            _ => true
        };
    }

    /// <summary>
    /// Easter Sunday of the Gregorian calendar (anonymous Gregorian algorithm).
    /// </summary>
    private static DateTime EasterSunday(int year)
    {
        int a = year % 19, b = year / 100, c = year % 100, d = b / 4, e = b % 4;
        int f = (b + 8) / 25, g = (b - f + 1) / 3, h = (19 * a + b - d - g + 15) % 30;
        int i = c / 4, k = c % 4, l = (32 + 2 * e + 2 * i - h - k) % 7, m = (a + 11 * h + 22 * l) / 451;
        int month = (h + l - 7 * m + 114) / 31, day = (h + l - 7 * m + 114) % 31 + 1;
        return new DateTime(year, month, day);
    }
}
