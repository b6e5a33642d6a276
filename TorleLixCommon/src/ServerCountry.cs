/*
 * Country a game server belongs to. The server list names it by a country code (see
 * ServerCountryExtensions.GetCountryCode); a code that matches no member gives Unknown.
 */
namespace TorleLix.Common;

public enum ServerCountry
{
    Unknown = 0,
    International,
    Germany,
    France,
    Spain,
    Italy,
    Poland,
    CzechRepublic,
    Hungary,
    Romania,
    Greece,
    Portugal,
    Netherlands,
    Sweden,
    Denmark,
    Finland,
    Turkey,
    Russia,
    Slovakia,
    Brazil,
    Mexico,
    UnitedStates
}
