/*
 * Builds a dungeon fight result from the reward and rounds, takes the level from the account's
 * dungeon collection, and formats a readable fight log. The constructor copies the rounds and then
 * looks up the dungeon. If the dungeon is not found, the levels stay 0, the foes stay unset and no
 * store command is sent. WriteDungeonToLog writes a header, one life line per round and a closing
 * line with the foe's remaining life.
 */
using System;
using System.Linq;
using System.Text;
using TorleLix.Common;
using TorleLix.Properties;

namespace TorleLix.Common;

public class BaseDungeonFightResponse : BaseResponse {
    #region Properties

    public virtual FightRound[] Rounds { get; protected set; }
    public virtual int OldLevel { get; protected set; }
    public virtual int NewLevel { get; protected set; }
    public virtual BattleReward Reward { get; protected set; }

    protected DungeonType CalledDungeon { get; private set; }

    #endregion

    #region Constructors

    //----------Constructor / Destructor-----------------------
    //for dungeons not being saved in the characters data (e.g. Aslan)
    public BaseDungeonFightResponse(BattleReward reward, FightRound[] fight, Account acc,
        EnterBaseDungeonCommand c) : base(acc, c) {
        // Copies the array, but the FightRound objects are shared, so setting Foe below changes
        // the caller's rounds too.
        Rounds = fight.ToArray();
        Reward = reward;
        CalledDungeon = c.Name();
        var dungeon = Account.DungeonCollection[CalledDungeon];
        if (dungeon is null) return;
        NewLevel = dungeon.Progress;
        // Progress already includes a win, so progress 7 after a win logs 6 to 7; after a loss
        // both levels are 7.
        OldLevel = Reward.Won ? NewLevel - 1 : NewLevel;

        // Every round gets the dungeon's previous monster as its foe.
        if (dungeon.PreviousMonster is Monster monster) {
            foreach (FightRound round in Rounds)
                round.Foe = monster;
        }

        // The last fight is stored only on a win with DungeonSaveFightReport set.
        if (Reward.Won && Account.Settings.DungeonSaveFightReport)
            Account.Send(new StoreLastFightCommand());
    }
    #endregion Constructors

    #region Methods

    protected virtual void WriteDungeonToLog(Dungeon dungeonData, LogSource ls) {
        StringBuilder builder = new();
        // For a completed dungeon, the completion message replaces the level line.
        if (Reward.Won && dungeonData.Completed)
            builder.AppendLine(string.Format(Resources.DungeonCompleted, dungeonData.Type.ToLocalizedString()));
        else
            builder.AppendLine(string.Format(Reward.Won ? Resources.DungeonErfolg : Resources.DungeonNiederlage,
                dungeonData.Type.ToLocalizedString(), OldLevel, NewLevel));

        try {
            string name = "";
            foreach (FightRound round in Rounds) {
                // A header with both starting lives is written whenever the fighter's name changes
                // between rounds.
                if (name != round.You.getName()) {
                    name = round.You.getName();
                    builder.AppendLine(round.You.getName() + " (" + round.YourStartLife.Pretty() + ") <=> " +
                                       round.Foe.getName() + " (" + round.FoeStartLife.Pretty() + ")");
                }

                builder.AppendLine(round.YourNewLife.Pretty() + " <=> " + round.FoeNewLife.Pretty());
            }

            FightRound end = Rounds.Last();
            // A dead foe or a foe with life 0 gets no percentage, which also avoids dividing by
            // zero.
            if ((end.FoeNewLife < 0) || (end.Foe.getLife() == 0))
                builder.AppendLine(
                    Resources.Restleben + ": " + end.YourNewLife.Pretty() + " <=> " + end.FoeNewLife.Pretty());
            else {
                // 250 life left of 1000 gives 25%, rounded to two decimals.
                double percent = (double)end.FoeNewLife / end.Foe.getLife() * 100;
                percent = Math.Round(percent, 2);
                builder.AppendLine(Resources.Restleben + ": " + end.YourNewLife.Pretty() + " <=> " +
                                   end.FoeNewLife.Pretty() + " (" + percent + "%)");
            }
        } catch (NullReferenceException) {
            // Lines already appended stay in the log, and this note replaces the rest.
            builder.AppendLine(Resources.DungeonMissingEnemyData);
        }

        Account.Log.writeLog(builder.ToString(), LogWeight.Info, ls);
    }

    #endregion Methods
}
