/*
 * Tracks an account's dice mini-game: the latest dice, the free games left and the next free game
 * time, with changes reported through the account. update reads a server status into at most five
 * dice. RollDice sends a roll command through the account, and ResetGame clears the dice so that
 * the next round counts as the first.
 */
namespace TorleLix.Common;

public class DiceGame : GameElement
{
    public List<DiceType> LatestDices { get; private set; }

    /// <summary>
    /// Before any dice are recorded two rolls remain; after that only one remains.
    /// </summary>
    public int RoundsLeft => this.LatestDices is null ? 2 : 1;

    /// <summary>
    /// The Lucky Day sub-event raises the limit from 10 games to 20.
    /// </summary>
    public int MaxGames => this.Account.SubEvent.HasFlag(SubEvent.LuckyDay) ? 20 : 10;

    public bool IsCurrentlyFirstRound => this.RoundsLeft == 2;

    private int gamesLeft;

    private DateTime nextFreeGame;

    public int GamesLeft
    {
        get => this.gamesLeft;
        set
        {
            if (this.gamesLeft != value)
            {
                this.gamesLeft = value;
                this.Account.NotifyPropertyChanged(nameof(GamesLeft));
            }
        }
    }

    public DateTime NextFreeGame
    {
        get => this.nextFreeGame;
        set
        {
            if (this.nextFreeGame != value)
            {
                this.nextFreeGame = value;
                this.Account.NotifyPropertyChanged(nameof(NextFreeGame));
            }
        }
    }

    public DiceGame(Account acc) : base("DiceGame", acc)
    {
    }

    public void update(string dicestatus)
    {
        // Only the first five entries are kept, and an entry that is not numeric makes int.Parse
        // throw.
        this.LatestDices = SFTools.MakeList(dicestatus, false).Take(5).Select(d => (DiceType)int.Parse(d)).ToList();
    }

    public Response RollDice(RollDiceType rollDiceType, DiceType[] dices)
    {
        return this.Account.Send(new RollDiceCommand(rollDiceType, dices));
    }

    public void ResetGame()
    {
        this.LatestDices = null;
    }
}
