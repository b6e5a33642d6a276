/*
 * Records the result of a pet arena fight and logs a win or loss line with the localized element
 * of the PetPVPFightCommand and the opponent's name.
 */
#nullable enable
namespace TorleLix.Common;

public class PetFightResponse : BaseResponse
{
    public BattleReward Reward { get; private set; }
    public string Opponent { get; }

    public PetFightResponse(BattleReward reward, Account acc, string opponent, ICommand cmd) : base(acc, cmd, "")
    {
        Reward = reward;
        Opponent = opponent;

        Account.Log.writeLog(string.Format(Reward.Won ? Properties.Resources.PetAttackSuccess : Properties.Resources.PetAttackLost,
            ((PetPVPFightCommand)Command).PetClass.LocalizedName(), Opponent), LogWeight.Info,
            LogSource.Pet);
    }
}
