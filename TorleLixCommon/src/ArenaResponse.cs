/*
 * Wraps the outcome of one arena fight: the reward, the fight rounds, the own player and
 * optionally the opponent. Building it may send an extra character lookup for the opponent. For
 * fights not read from mail, it also writes the reward and the start and end life values to the
 * arena log.
 */
using System.Text;

namespace TorleLix.Common;

    /// <summary>
    /// Contains everything about an arena fight
    /// </summary>
    public class ArenaResponse: BaseResponse
    {
        public BattleReward Reward { get; private set; }
        public List<FightRound> Rounds { get; private set; }
        public bool IsMailResponse { get; }
        public bool SearchFoe { get; }
        public Player You { get; private set; }
        public Player? Foe { get; private set; }

        public ArenaResponse(BattleReward reward, FightRound[] fight, Account acc, bool mail, ICommand cmd, bool searchFoe = true)
            :base(acc, cmd, "")
        {
            // Every later step reads Rounds[0] or Rounds.Last(), so the fight must hold at least
            // one round.
            Rounds = fight.ToList();
            You = Account;
            Reward = reward;
            IsMailResponse = mail;
            SearchFoe = searchFoe;
            if (SearchFoe)
            {
                // The opponent's name comes from the first round and is resolved with a separate
                // request; when searchFoe is false, Foe stays null.
                Foe = Account.Send(new CharacterCommand(Rounds[0].Foe.getName())).OtherPlayer;
            }

            // Fights read from mail are not logged again.
            if (!IsMailResponse)
            {
                Account.Log.writeLog(GetStatsString(), LogWeight.Info, LogSource.Arena);
                StringBuilder sb = new StringBuilder();
                // Start life is read from the first round and final life from the last, with the
                // round count taken from the list length.
                sb.AppendLine(string.Format(Properties.Resources.ArenaFightBegin, Rounds[0].YourStartLife.Pretty(),
                    Rounds[0].FoeStartLife.Pretty()));
                sb.AppendLine(string.Format(Properties.Resources.ArenaFightEnd, Rounds.Count, Rounds.Last().YourNewLife.Pretty(),
                    Rounds.Last().FoeNewLife.Pretty()));
                Account.Log.writeLog(sb.ToString(), LogWeight.Info, LogSource.Arena);
            }
        }

        public string GetStatsString()
        {
            return string.Format(Properties.Resources.Arenaattack, Rounds[0].Foe.getName(), Reward.LocalizedResultString) + Environment.NewLine + Reward.getStandardRewardLogString(false, true);
        }
    }
