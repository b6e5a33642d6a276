/*
 * Dungeon side of an account: keeps one pet dungeon per pet element, refreshed from the explored
 * counts whenever the pet data arrives, and the time of the last successful dungeon fight. Each
 * pass DoDungeons fights one of the account's dungeons, picked by the dungeon settings, and, an
 * hour after the last pet dungeon fight, one pet habitat with the best pet of its element.
 */
using TorleLix.Dungeons;

namespace TorleLix.Common;

public class DungeonTasker(Account a) : Tasker(a)
{
    protected override LogSource LogSource => LogSource.Dungeon;

    /// <summary>
    /// Time between two pet dungeon fights, counted from LastDungeonTry.
    /// </summary>
    private static readonly TimeSpan PetDungeonWait = TimeSpan.FromHours(1);

    /// <summary>
    /// When each dungeon was last entered, for DUNGEON.ORDER.ROTATION.
    /// </summary>
    private readonly Dictionary<DungeonType, DateTime> _lastEntered = new();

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

    /// <summary>
    /// Walks the account's dungeons and the pet habitats that isEnabledToEnter lets through and
    /// that have a current monster. Enters one open dungeon whose timer has passed (again while a
    /// Twister fight leaves the next one free, with DUNGEON.ENTERTWISTERMULTIPLE), then one habitat.
    /// </summary>
    public void DoDungeons()
    {
        List<IDungeon> dungeons;
        lock (PetDungeons)
        {
            dungeons = RefAccount.DungeonCollection.Dungeons.Values.Concat<IDungeon>(PetDungeons.Values)
                .Where(d => Dungeon.isEnabledToEnter(Settings, d.Type) && d.CurrentMonster != null).ToList();
        }

        if (PickDungeon(dungeons.OfType<Dungeon>()) is { } dungeon)
        {
            _lastEntered[dungeon.Type] = DateTime.Now;
            var response = dungeon.enter();
            while (Settings.DungeonEnterTwisterMultipleTimes && dungeon.Type == DungeonType.Twister
                   && Dungeon.IsFreeFromRounds(response?.getResponse<MainDungeonFightResponse>()?.Rounds))
            {
                response = dungeon.enter();
            }
        }

        if (LastDungeonTry + PetDungeonWait <= DateTime.Now)
        {
            EnterPetDungeon(dungeons.OfType<PetDungeon>());
        }
    }

    /// <summary>
    /// Keeps the open dungeons whose timer has passed, the portal only after the quests with
    /// dungeon.PORTAL.AFTER_QUESTS, and those whose monster level minus the account's lies within
    /// the enabled bounds. Orders them least recently entered first with DUNGEON.ORDER.ROTATION,
    /// then by simulated win chance with DUNGEON.STRATEGY, then weakest monster first (FastestFirst).
    /// </summary>
    private Dungeon? PickDungeon(IEnumerable<Dungeon> dungeons)
    {
        return dungeons
            .Where(d => d.IsOpen && d.Timer <= DateTime.Now)
            .Where(d => d.Type != DungeonType.Portal || !Settings.PortalAfterQuests || RefAccount.Taskers.Guild.IsAfterQuests())
            .Where(d => (!Settings.DungeonMinLevelDiffEnabled || Opponent(d).Level - RefAccount.Level >= Settings.DungeonMinLevelDiff)
                        && (!Settings.DungeonMaxLevelDiffEnabled || Opponent(d).Level - RefAccount.Level <= Settings.DungeonMaxLevelDiff))
            .OrderBy(d => Settings.DungeonOrderRotation ? _lastEntered.GetValueOrDefault(d.Type) : default)
            .ThenByDescending(d => Settings.DungeonStrategySimulate
                ? new Battle(RefAccount, Opponent(d), d.Type == DungeonType.Tower).CalcWinrate().Item1
                : 0)
            .ThenBy(d => Settings.DungeonChooseMode == DungeonChooseMode.FastestFirst ? Opponent(d).Level : 0)
            .FirstOrDefault();
    }

    /// <summary>
    /// A mirror monster fights with the account's own stats.
    /// </summary>
    private Monster Opponent(Dungeon dungeon) =>
        dungeon.CurrentMonsterReal is MirrorMonster mirror ? mirror.initMirrorMonster(RefAccount) : dungeon.CurrentMonsterReal;

    /// <summary>
    /// Sends the pet of the habitat's element with the best win chance among the top three into
    /// the habitat's next level, for the first habitat that has such a pet.
    /// </summary>
    private void EnterPetDungeon(IEnumerable<PetDungeon> habitats)
    {
        var pets = RefAccount.PetCollection?.TopThreePetsPerElements.ToList() ?? [];
        foreach (var habitat in habitats)
        {
            if (pets.Where(p => p.Element == habitat.Element).MaxBy(p => p.getWinChance(habitat.CurrentMonster)) is { } pet)
            {
                pet.EnterDungeon(habitat.Element, habitat.Progress + 1);
                return;
            }
        }
    }
}
