/*
 * Maps the five pet elements to localized display names and converts each element to and from its
 * matching pet dungeon type.
 */
using System.Text;
using TorleLix.Dungeons;
using TorleLix.Properties;

namespace TorleLix.Common;

public static class PetClassExtensions
{
    /// <summary>
    /// The resource key is "PetType" plus the enum name, so Shadow looks up "PetTypeShadow"; if no
    /// such key exists, ResourceManager.GetString returns null.
    /// </summary>
    public static string LocalizedName(this PetClass element) => Resources.ResourceManager.GetString($"PetType{element}");

    public static DungeonType GetDungeonType(this PetClass element) => element switch
    {
        PetClass.Shadow => DungeonType.PetShadow,
        PetClass.Light => DungeonType.PetLight,
        PetClass.Earth => DungeonType.PetEarth,
        PetClass.Fire => DungeonType.PetFire,
        PetClass.Water => DungeonType.PetWater,
        _ => DungeonType.None
    };

    /// <summary>
    /// Inverse of GetDungeonType for the five elements; any other dungeon type gives PetClass.None.
    /// </summary>
    public static PetClass GetPetClass(this DungeonType type) => type switch
    {
        DungeonType.PetShadow => PetClass.Shadow,
        DungeonType.PetLight => PetClass.Light,
        DungeonType.PetEarth => PetClass.Earth,
        DungeonType.PetFire => PetClass.Fire,
        DungeonType.PetWater => PetClass.Water,
        _ => PetClass.None
    };
}
