/*
 * Weekday a findable pet needs the finishing quest to end on.
 */
namespace TorleLix.Pets;

public enum Weekday
{
    None,
    Monday,
    Tuesday,
    Wednesday,
    Thursday,
    Friday,
    Saturday,
    Sunday
}
