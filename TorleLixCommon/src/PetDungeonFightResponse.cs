/*
 * Builds the result of a pet habitat dungeon fight. It finds the dungeon for the command's element
 * and sets that dungeon's current monster as the foe on every round. It then derives the old and
 * new progress, logs the outcome and a round-by-round life summary, and, after a win, can ask the
 * server to store the fight. The command must be a PetDungeonFightCommand; any other command makes
 * the casts throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorleLix.Dungeons;

#nullable enable
namespace TorleLix.Common;

public class PetDungeonFightResponse : BaseResponse
{
    public List<FightRound> Rounds { get; private set; }
    public int OldLevel { get; private set; }
    public int NewLevel { get; private set; }
    public BattleReward Reward { get; private set; }
    private static readonly System.Resources.ResourceManager rm = Properties.Resources.ResourceManager;

    public PetDungeonFightResponse(BattleReward reward, FightRound[] fight, Account acc, ICommand cmd) : base(acc, cmd, "")
    {
        Rounds = fight.ToList();
        Reward = reward;

        var habitat = ((PetDungeonFightCommand)Command).HabitatType;
        var dungeonType = habitat.GetDungeonType();
        PetDungeon? dungeon = null;
        if (Account.Taskers.Dungeon.PetDungeons.TryGetValue(dungeonType, out var value))
        {
            dungeon = value;
        }

        Pet? foe = dungeon?.CurrentMonster as Pet;

        // With no dungeon recorded for this element, progress starts at 0.
        OldLevel = dungeon?.Progress ?? 0;
        foreach (var round in Rounds)
        {
            round.Foe = foe;
        }

        if (Reward.Won)
        {
            NewLevel = OldLevel + 1;
        }
        else
        {
            NewLevel = OldLevel;
        }

        // A win that brings progress to 26 or more logs the completion message instead of the
        // progress message.
        if (Reward.Won && NewLevel >= 26)
        {
            Account.Log.writeLog(string.Format(Properties.Resources.PetDungeonCompleted, rm.GetString(habitat.ToString())), LogWeight.Info,
                   LogSource.Pet);
        }
        else
        {
            Account.Log.writeLog(string.Format(Reward.Won ? Properties.Resources.PetDungeonErfolg : Properties.Resources.PetDungeonNiederlage, rm.GetString(habitat.ToString()), OldLevel, NewLevel), LogWeight.Info,
            LogSource.Pet);
        }

        StringBuilder str = new StringBuilder();
        var userPet = ((PetDungeonFightCommand)Command).Pet;
        // A pet whose Life is 0 calls RefreshInfos before its life is printed.
        if (userPet.Life == 0) userPet.RefreshInfos();

        str.AppendLine($"{userPet.Name} ({userPet.getLife()}) <=> {foe?.Name} ({foe?.getLife()})");

        foreach (var round in Rounds)
        {
            str.AppendLine($"{round.YourNewLife} <=> {round.FoeNewLife}");
        }

        var lastRound = Rounds.Last();
        // The percentage is left out when the foe's remaining life is negative, the foe is not
        // known or its full life is 0, which also avoids dividing by zero. For example, 250 left
        // of 1000 prints 25%.
        if (lastRound.FoeNewLife < 0 || foe == null || foe.getLife() == 0)
        {
            str.AppendLine(
                $"{Properties.Resources.Restleben}: {lastRound.YourNewLife} <=> {lastRound.FoeNewLife}");
        }
        else
        {
            var percent = Math.Round((double)lastRound.FoeNewLife / foe.getLife() *
                                          100, 2);
            str.AppendLine(
                $"{Properties.Resources.Restleben}: {lastRound.YourNewLife} <=> {lastRound.FoeNewLife} ({percent}%)");
        }

        Account.Log.writeLog(str.ToString(), LogWeight.Info, LogSource.Pet);

        // Only won fights are stored, and only when DungeonSaveFightReport is enabled.
        if (Reward.Won && Account.Settings.DungeonSaveFightReport)
            Account.Send(new StoreLastFightCommand());
    }
}
