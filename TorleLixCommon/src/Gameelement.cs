/*
 * Base for game objects that hold the Account they belong to.
 */
namespace TorleLix.Common;

/// <summary>
/// Game element
/// </summary>
public class GameElement : BaseClass
{
    public GameElement(string className, Account account) : base(className)
    {
        Account = account;
    }

    public Account Account { get; }
}
