/*
 * Maps a ServerCountry to the country code used by the "c" field of the game server list.
 */
using TorleLix.Common;

namespace TorleLix.Extensions;

/// <summary>
/// Static class holding a single extension method, so any ServerCountry value can call
/// country.GetCountryCode() wherever the TorleLix.Extensions namespace is imported.
/// </summary>
public static class ServerCountryExtensions
{
    /// <summary>
    /// A ServerCountry value with no arm here, such as an integer cast to the enum, gets an empty
    /// string instead of an exception. International maps to "int" and every other arm maps to a
    /// two-letter lower-case code, for example ServerCountry.Greece to "gr".
    /// </summary>
    public static string GetCountryCode(this ServerCountry country) => country switch
    {
        ServerCountry.International => "int",
        ServerCountry.Germany => "de",
        ServerCountry.France => "fr",
        ServerCountry.Spain => "es",
        ServerCountry.Italy => "it",
        ServerCountry.Poland => "pl",
        ServerCountry.CzechRepublic => "cz",
        ServerCountry.Hungary => "hu",
        ServerCountry.Romania => "ro",
        ServerCountry.Greece => "gr",
        ServerCountry.Portugal => "pt",
        ServerCountry.Netherlands => "nl",
        ServerCountry.Sweden => "se",
        ServerCountry.Denmark => "dk",
        ServerCountry.Finland => "fi",
        ServerCountry.Turkey => "tr",
        ServerCountry.Russia => "ru",
        ServerCountry.Slovakia => "sk",
        ServerCountry.Brazil => "br",
        ServerCountry.Mexico => "mx",
        ServerCountry.UnitedStates => "us",
        _ => ""
    };
}
