/*
 * Holds daily and event task lists and parses reward chest data from a flat list of numbers. Each
 * chest is a three-value header (opened, required points, reward count) followed by one pair per
 * reward. parseRewards walks these variable-length records one after another.
 */
using System;
using System.Collections.Generic;

namespace TorleLix.Common;

public class Tasks
{
    public DailyTasks Daily { get; set; } = new();
    public EventTasks Events { get; set; } = new();

    /// <summary>
    /// Reads at most three chests. Example: for 0,50,2,a,b,c,d,1,100,0 the first chest spans
    /// 3+2*2=7 values, so the second starts at index 7.
    /// </summary>
    public static List<RewardChest> parseRewards(string rewards)
    {
        var numbers = SFTools.MakeLongList(rewards);
        var index = 0;

        var rewardChests = new List<RewardChest>();
        for (var i = 0; i < 3; i++)
        {
            // Stops when fewer than three values remain for a header, so short input gives fewer
            // chests and empty input gives none.
            if (numbers.Count < index + 3) //minimum amount of data for Chest
            {
                break;
            }

            var data = numbers.Slice(index, numbers.Count - index);
            var chest = new RewardChest(data);
            var chestLength = 3 + chest.Rewards.Count * 2;
            index += chestLength;

            rewardChests.Add(chest);
        }

        return rewardChests;
    }
}

public class DailyTasks
{
    public List<GameTask> Tasks { get; set; } = new();
    public List<RewardChest> Rewards { get; set; } = new();
}

public struct GameTask
{
    public TaskType Type { get; set; }
    public long Current { get; set; }
    public long Target { get; set; }
    public long PointReward { get; set; }

    /// <summary>
    /// Expects at least four values: type, current, target, point reward.
    /// </summary>
    public GameTask(List<long> data)
    {
        Type = (TaskType)data[0];
        // Type numbers without an enum member become Unknown instead of keeping the raw value.
        if (!Enum.IsDefined(Type))
        {
            Type = TaskType.Unknown;
        }

        Current = data[1];
        Target = data[2];
        PointReward = data[3];
    }
}

public readonly struct RewardChest
{
    public bool Opened { get; }
    public int RequiredPoints { get; }
    public List<Reward> Rewards { get; }

    public RewardChest(List<long> data)
    {
        // Any nonzero value counts as opened.
        Opened = data[0] != 0;
        RequiredPoints = (int)data[1];
        var amount = (int)data[2];

        Rewards = new List<Reward>();

        for (int i = 0; i < amount; i++)
        {
            int index = 3 + i * 2; // Start hinter den ersten 3 Feldern
            Rewards.Add(new Reward(
                            data[index],
                            data[index + 1]
                        )
            );
        }
    }
}

public class EventTasks
{
    public EventTaskTheme Theme;
    public List<GameTask> Tasks { get; set; } = new();
    public List<RewardChest> Rewards { get; set; } = new();

    public DateTime? Start { get; set; }
    public DateTime? End { get; set; }
}
