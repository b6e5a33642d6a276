/*
 * Settings of one single-sign-on login, an "SSO:..." section of Acc.ini. Constructing it reads the
 * section through IniFile and registers the object under its section name, replacing the one a
 * former load registered; the single-sign-on login takes its accounts from All.
 */
using System.Collections.Concurrent;
using TorleLix.Common;

namespace TorleLix.Control.Settings;

public class SsoAccountSettings
{
    private static readonly ConcurrentDictionary<string, SsoAccountSettings> _all = new(StringComparer.OrdinalIgnoreCase);

    public static ICollection<SsoAccountSettings> All => _all.Values;

    /// <summary>
    /// The upper-cased section name, as IniFile stores it.
    /// </summary>
    public string Block { get; }

    /// <summary>
    /// The login name of the single-sign-on account (key USER).
    /// </summary>
    public string User { get; }

    public SsoAccountSettings(string blockName)
    {
        Block = blockName.Trim().ToUpper();
        User = IniFile.Instance.GetKeyValue(Block, "USER");
        _all[Block] = this;
    }
}
