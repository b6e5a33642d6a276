/*
 * The habitat dungeon of one pet element: twenty opponents, the pets of that element in habitat
 * order, fought one after another. Progress counts the opponents already beaten, so the current
 * monster is opponent Progress + 1 (null once all are beaten or when the dungeon data has none).
 * The opponents come from the pet sections of the dungeon data (their level and name) and get
 * their stats from the pet tables as dungeon enemies; they are built once for all accounts.
 */
using TorleLix.Common;

namespace TorleLix.Dungeons;

public class PetDungeon(Account acc, PetClass element) : GameElement(nameof(PetDungeon), acc), IDungeon
{
    private const int HabitatCount = 20;

    internal static readonly Lazy<Dictionary<PetClass, List<Pet>>> _monsterList = new(() =>
        Enum.GetValues<PetClass>().Where(e => e != PetClass.None).ToDictionary(e => e, e =>
            DungeonCollection._dungeonGlobalInfos.Value.TryGetValue(e.GetDungeonType(), out var info) && info.PossibleMonsters != null
                ? info.PossibleMonsters.Take(HabitatCount).Select((monster, i) => CreateOpponent(e, i + 1, monster)).ToList()
                : []));

    private static Pet CreateOpponent(PetClass element, int habitat, Monster monster)
    {
        var pet = new Pet
        {
            Element = element,
            Index = Pet.IndexFromNumber(element, habitat),
            Level = monster.Level,
            Name = monster.Name,
        };
        pet.recalcProperties(true);
        return pet;
    }

    public PetClass Element { get; } = element;

    public DungeonType Type => Element.GetDungeonType();

    public int Progress { get; set; }

    public IFighter CurrentMonster
    {
        get
        {
            return _monsterList.Value.TryGetValue(Element, out var monsters) && Progress >= 0 && Progress < monsters.Count
                ? monsters[Progress]
                : null;
        }
    }
}
