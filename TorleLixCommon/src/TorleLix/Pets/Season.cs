/*
 * Season (northern, by calendar month) a findable pet needs; ChristmasDecember is December alone.
 */
namespace TorleLix.Pets;

public enum Season
{
    None,
    Spring,
    Summer,
    Autumn,
    Winter,
    ChristmasDecember
}
