/*
 * Builds the gambling commands: a bet of silver, or of mushrooms.
 */
namespace TorleLix.Common;

public sealed record ShellPlayerBetCommand : Command
{
    private ShellPlayerBetCommand(string name, int amount) : base(name, amount.ToString())
    {
    }

    public static ICommand createGoldBet(int silver) => new ShellPlayerBetCommand("PlayerGambleGold", silver);

    public static ICommand createMushBet(int mushrooms) => new ShellPlayerBetCommand("PlayerGambleCoins", mushrooms);
}
