/*
 * Builds the server command that sends a pet into the habitat dungeon of an element at the 0-based
 * level; the fight result reads the habitat and the pet back from it.
 */
namespace TorleLix.Common;

public sealed record PetDungeonFightCommand(PetClass HabitatType, int Level, Pet Pet)
    : Command("PetsDungeonFight", $"{(int)HabitatType}/{Level}/{Pet.Index}");
