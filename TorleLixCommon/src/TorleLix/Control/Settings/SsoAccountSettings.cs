/*
 * Settings of one single-sign-on login, an "SSO:<id>" section of Acc.ini: USER and PASSWORD of the
 * sign-in account and URL, the host[:port] of the sign-in service (always HTTPS). Constructing it
 * reads the section through IniFile and registers the object under its section name, replacing the
 * one a former load registered.
 * A character with LOGIN.SSO.ENABLED=1 and LOGIN.SSO.ACCOUNTID=<id> logs in through it: the account
 * signs in with user and password (the token is kept until it expires), finds the character by its
 * USER among the linked characters and asks for the character's session on its game server, which
 * the login command carries in place of the password hash.
 */
using System.Collections.Concurrent;
using TorleLix.Common;
using TorleLix.ServerCommunication.SSO;

namespace TorleLix.Control.Settings;

public class SsoAccountSettings
{
    private static readonly ConcurrentDictionary<string, SsoAccountSettings> _all = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// The upper-cased section name, as IniFile stores it.
    /// </summary>
    public string Block { get; }

    /// <summary>
    /// The login name of the single-sign-on account (key USER).
    /// </summary>
    public string User { get; }

    public string Password { get; }

    public string Address { get; }

    /// <summary>
    /// One sign-in at a time; the characters of an account share its token.
    /// </summary>
    private readonly object _signInLock = new();
    private SFAccountSessionToken? _token;
    private DateTime _tokenValidUntil;

    public SsoAccountSettings(string blockName)
    {
        Block = blockName.Trim().ToUpper();
        User = IniFile.Instance.GetKeyValue(Block, "USER");
        Password = IniFile.Instance.GetKeyValue(Block, "PASSWORD");
        Address = IniFile.Instance.GetKeyValue(Block, "URL");
        _all[Block] = this;
    }

    /// <summary>
    /// The session the character logs into its game server with; null when there is no such
    /// account, the sign-in fails or the account does not link the character (which raises Bot's
    /// link-error event). Each failure is logged in the character's log.
    /// </summary>
    public static string? CharacterSession(Account acc)
    {
        var block = "SSO:" + acc.Settings.LoginSsoAccountId.Trim().ToUpper();
        if (!_all.TryGetValue(block, out var sso))
        {
            acc.Log.writeLog($"There is no single-sign-on section [{block}]", LogWeight.Error, LogSource.Account);
            return null;
        }

        return sso.SessionOf(acc);
    }

    private string? SessionOf(Account acc)
    {
        lock (_signInLock)
        {
            try
            {
                if (_token == null || DateTime.Now >= _tokenValidUntil)
                {
                    var login = SFAccountClient.Login(Address, User, Password);
                    if (!login.Success || login.Data == null)
                    {
                        acc.Log.writeLog($"Single sign-on of {User} refused: {login.Error?.Message}", LogWeight.Error, LogSource.Account);
                        return null;
                    }

                    _token = login.Data.Token;
                    _tokenValidUntil = DateTime.Now.AddSeconds(_token.ExpiresIn);
                }

                var character = SFAccountClient.Characters(Address, _token).Data.Characters
                    .FirstOrDefault(c => c.Name.Equals(acc.Settings.User, StringComparison.OrdinalIgnoreCase));
                if (character == null)
                {
                    acc.Log.writeLog($"The single-sign-on account {User} does not link the character {acc.Settings.User}", LogWeight.Error, LogSource.Account);
                    Bot.CurrentBot.InvokeSfAccountLinkErrorEvent(acc);
                    return null;
                }

                return SFAccountClient.CharacterSession(Address, _token, character).AccessToken;
            }
            catch (Exception ex)
            {
                // A refused or lost token gives way to a new sign-in next time.
                _token = null;
                acc.Log.writeLog($"Single sign-on of {User} failed: {ex.Message}", LogWeight.Error, LogSource.Account, ex, true);
                return null;
            }
        }
    }
}
