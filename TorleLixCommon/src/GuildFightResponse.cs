/*
 * The replay of a guild fight as readable text: one header line with both fighters' starting
 * life for every new pairing, then one line per round with both lives after it.
 */
using System.Text;

namespace TorleLix.Common;

public class GuildFightResponse : BaseResponse
{
    public string Text { get; }

    public GuildFightResponse(Account acc, ICommand cmd, FightRound[] rounds) : base(acc, cmd, "")
    {
        var text = new StringBuilder();
        IFighter? you = null, foe = null;
        foreach (var round in rounds)
        {
            if (!ReferenceEquals(round.You, you) || !ReferenceEquals(round.Foe, foe))
            {
                you = round.You;
                foe = round.Foe;
                text.AppendLine($"{you.getName()} ({round.YourStartLife.Pretty()}) <=> {foe.getName()} ({round.FoeStartLife.Pretty()})");
            }

            text.AppendLine($"{round.YourNewLife.Pretty()} <=> {round.FoeNewLife.Pretty()}");
        }

        Text = text.ToString();
    }
}
