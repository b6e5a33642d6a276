/*
 * The expedition a character is on: its target and how many of it are collected and needed, the
 * floor reached, the things in the backpack and the step the run waits at. Read from the
 * server's "expedition" part: target/collected/needed/floor/stage/busyUntil/backpack/encounters/
 * rewards, where the backpack is things joined by ',', the encounters are "thing,heroism" pairs
 * joined by ',' and the rewards are reward codes joined by ','. Stage 1 is an encounter choice,
 * 2 a reward choice, 3 the boss, 4 a wait and 5 the end of the run.
 */
namespace TorleLix.Common;

public class Expedition
{
    private readonly ExpeditionStage _stage;

    private Expedition(ExpeditionThing target, int collected, int needed, int floor, List<ExpeditionThing> items, ExpeditionStage stage)
    {
        TargetThing = target;
        TargetCurrent = collected;
        TargetAmount = needed;
        CurrentFloor = floor;
        Items = items;
        _stage = stage;
    }

    public ExpeditionThing TargetThing { get; }

    public int TargetCurrent { get; }

    public int TargetAmount { get; }

    public int CurrentFloor { get; }

    /// <summary>
    /// The things in the expedition's backpack.
    /// </summary>
    public List<ExpeditionThing> Items { get; }

    public ExpeditionStage CurrentStage() => _stage;

    /// <summary>
    /// The running expedition of a raw "expedition" part, or null when the part is empty (no
    /// expedition running). Times are converted with the server's clock.
    /// </summary>
    internal static Expedition? Parse(string raw, Server server)
    {
        if (string.IsNullOrWhiteSpace(raw))
        {
            return null;
        }

        var fields = raw.Split('/');
        string Field(int index) => index < fields.Length ? fields[index] : "";
        List<long> Numbers(int index) => Field(index).Split(',', StringSplitOptions.RemoveEmptyEntries).Select(s => SFTools.ConvertToInt64(s)).ToList();

        ExpeditionStage stage = SFTools.ConvertToInt32(Field(4)) switch
        {
            1 => new ExpeditionEncounterStage(Numbers(7).Chunk(2).Where(p => p.Length == 2)
                .Select(p => new ExpeditionEncounter((ExpeditionThing)p[0], (int)p[1])).ToList()),
            2 => new ExpeditionRewardStage(Numbers(8).Select(code => new ExpeditionReward(RewardTypeExtensions.ParseReward(code))).ToList()),
            3 => new ExpeditionBossStage(),
            4 => new ExpeditionWaitingStage(server.GetLocalTime(SFTools.ConvertToInt64(Field(5)))),
            5 => new ExpeditionFinishedStage(),
            var unknown => throw new FormatException($"Unknown expedition stage {unknown}")
        };

        return new Expedition((ExpeditionThing)SFTools.ConvertToInt32(Field(0)), SFTools.ConvertToInt32(Field(1)),
            SFTools.ConvertToInt32(Field(2)), SFTools.ConvertToInt32(Field(3)),
            Numbers(6).Select(n => (ExpeditionThing)n).ToList(), stage);
    }
}
