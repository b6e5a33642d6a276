/*
 * Builds the server command that asks for the stats of the pet with the given index.
 */
namespace TorleLix.Common;

public sealed record PetGetStatsCommand(int PetIndex) : Command("PetsGetStats", PetIndex.ToString());
