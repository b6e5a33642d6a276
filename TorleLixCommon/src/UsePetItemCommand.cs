/*
 * Builds the server command that feeds the fruit at FruitIndex to the pet at PetIndex.
 */
namespace TorleLix.Common;

public sealed record UsePetItemCommand(int FruitIndex, int PetIndex) : Command("PlayerPetFeed", $"{PetIndex}/{FruitIndex}");
