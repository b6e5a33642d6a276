/*
 * The dungeons the bot knows. Member names are the section keys of the dungeon data and the names
 * stored in the ignore-list setting. Every member from Macine on is a pet habitat and follows the
 * pet-dungeon setting, so the pet habitats stay last. The server's game ids and world of each
 * dungeon are in DungeonTypeInformationProvider.
 */
namespace TorleLix.Common;

public enum DungeonType
{
    None,
    Pyramids_of_Madness,
    Osteros,
    Continuous_Loop_of_Idols,
    Time_Honored_School_of_Magic,
    Hemorridor,
    Nordic,
    Mount_Olympus,
    Tavern_of_the_Dark_Doppelgangers,
    Shadow_Osteros,
    Twister,
    Shadow_Time_Honored_School_of_Magic,
    Shadow_Hemorridor,
    Shadow_Nordic,
    Shadow_Mount_Olympus,
    Shadow_Tavern_of_the_Dark_Doppelgangers,
    Tower,
    Portal,
    Macine,
    PetShadow,
    PetLight,
    PetEarth,
    PetFire,
    PetWater
}
