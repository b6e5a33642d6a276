/*
 * Builds the server command that starts a city-guard shift of the given hours.
 */
namespace TorleLix.Common;

public sealed record CityGuardCommand(int Hours) : Command("PlayerWorkStart", Hours.ToString());
