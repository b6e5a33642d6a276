/*
 * Base of the command records sent through Account.Send. A command is its wire text "Name:args";
 * it is given either whole ("MailTakeReward:5") or as name and arguments ("PlayerLookAt", "bob").
 * CommandName is the text before the first colon and CommandArgs the rest, so both forms render
 * the same CommandString.
 */
namespace TorleLix.Common;

public abstract record Command : ICommand
{
    private readonly string _name;
    private readonly string _args;

    protected Command(string name, string args = "")
    {
        var text = string.IsNullOrEmpty(args) ? name : name + ":" + args;
        var colon = text.IndexOf(':');
        _name = colon < 0 ? text : text[..colon];
        _args = colon < 0 ? "" : text[(colon + 1)..];
    }

    public string CommandName() => _name;

    public string CommandArgs() => _args;
}
