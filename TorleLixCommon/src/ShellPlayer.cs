/*
 * Places gambling bets for an account, sending a separate bet command for silver and for mushrooms
 * and combining the two outcomes.
 */
namespace TorleLix.Common;

public class ShellPlayer : BaseClass
{
	private readonly Account _account;

	public ShellPlayer(Account account) : base("ShellPlayer")
	{
		_account = account;
	}

	/// <returns>Whether the player won or lost</returns>
	public bool bet(int silver, int mushrooms, out bool silverWin, out bool mushWin)
    {
	    // A side with no stake counts as a win, so bet(0, 0) sends nothing and returns true. A
	    // missing wonGamble result counts as a loss.
	    silverWin = true;
	    mushWin = true;
	    if (silver > 0)
	    {
         silverWin = _account.Send(ShellPlayerBetCommand.createGoldBet(silver)).wonGamble.GetValueOrDefault();
	    }

	    if (mushrooms > 0)
	    {
         mushWin = _account.Send(ShellPlayerBetCommand.createMushBet(mushrooms)).wonGamble.GetValueOrDefault();
	    }

	    return silverWin && mushWin;

    }

}
