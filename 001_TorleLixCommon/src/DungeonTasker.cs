/*
 * Dungeon side of an account: keeps one pet dungeon per pet element, refreshed from the explored
 * counts whenever the pet data arrives, and the time of the last successful dungeon fight.
 */
using TorleLix.Dungeons;

namespace TorleLix.Common;

public class DungeonTasker(Account a) : Tasker(a)
{
    protected override LogSource LogSource => LogSource.Dungeon;

    /// <summary>
    /// Time of the last dungeon fight; DateTime.MinValue until the first one.
    /// </summary>
    public DateTime LastDungeonTry { get; set; } = DateTime.MinValue;

    /// <summary>
    /// One pet dungeon per element, keyed by the element's dungeon type.
    /// </summary>
    public Dictionary<DungeonType, PetDungeon> PetDungeons { get; } = new();

    /// <summary>
    /// Takes the explored pet count per element, in the order Shadow, Light, Earth, Fire, Water
    /// (element value minus one). A missing list leaves the dungeons as they are.
    /// </summary>
    public void UpdatePetDungeons(int[]? numberOfExploredPets)
    {
        if (numberOfExploredPets == null)
        {
            return;
        }

        lock (PetDungeons)
        {
            for (var i = 0; i < numberOfExploredPets.Length; i++)
            {
                var element = (PetClass)(i + 1);
                var type = element.GetDungeonType();
                if (type == DungeonType.None)
                {
                    continue;
                }

                if (!PetDungeons.TryGetValue(type, out var dungeon))
                {
                    dungeon = new PetDungeon(RefAccount, element);
                    PetDungeons[type] = dungeon;
                }

                dungeon.Progress = numberOfExploredPets[i];
            }
        }
    }
}
