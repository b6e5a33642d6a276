/*
 * Turns an event code given as a string into a flags value of bonus events. Code 9 sets the four
 * standard bonuses plus Beerfest, and codes 5 to 8 and 10 to 17 set the four without Beerfest.
 * Code 0 and any unlisted code give None.
 */
namespace TorleLix.Common;

public class EventUtils
{
    public static Event fromNr(string eventNr)
    {
        switch(eventNr)
        {
            case "0":
                { return Event.None; }
            case "1":
                { return Event.ExperienceEvent; }
            case"2":
                { return Event.EpicEvent; }
            case"3":
                {  return Event.GoldEvent; }
            case"4":
                {  return Event.MushroomEvent; }
            case"9":
                { return (Event.ExperienceEvent | Event.EpicEvent | Event.GoldEvent | Event.MushroomEvent|Event.Beerfest); }
            case "5":
            case"6":
            case"7":
            case"8":
			case "10":
			case "11":
			case "12":
			case "13":
			case "14":
			case "15":
			case "16":
			case "17":
				return (Event.ExperienceEvent | Event.EpicEvent | Event.GoldEvent | Event.MushroomEvent);
            default: { return Event.None;}
        }
    }
}
