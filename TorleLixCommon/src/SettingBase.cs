/*
 * Base of the settings classes: one named section of the shared INI file whose keys are declared by
 * [Setting] properties of the derived class. The constructor reads the attributes of the given
 * properties once and keeps, per key, the setting attribute, its validator and whether the value is
 * sensitive. Values are read and written as text through IniFile; a key missing from the section
 * reads as its validator's default. Values are written as given (the remote interface validates
 * before it writes, the migrations may store older values). Every change that alters a value raises
 * OnChanged. Anonymize gives the stored section with sensitive values hidden.
 */
using System.Reflection;
using System.Text;
using TorleLix.Properties;

namespace TorleLix.Common;

public abstract class SettingBase
{
    /// <summary>
    /// Text written in place of a sensitive value by Anonymize.
    /// </summary>
    private const string HIDDEN_VALUE = "***";

    /// <summary>
    /// One lock for all blocks, since every block lives in the one shared IniFile whose
    /// dictionaries are not thread-safe.
    /// </summary>
    private static readonly Lock _iniLock = new();

    /// <summary>
    /// What the attributes of one [Setting] property say about its key.
    /// </summary>
    private sealed record KeyInfo(SettingAttribute Setting, BaseValidationAttribute? Validator, bool Sensitive);

    protected readonly string _blockname;

    /// <summary>
    /// Property name to INI key, for every property (of any visibility) that carries [Setting].
    /// </summary>
    protected readonly Dictionary<string, string> _propertyKeyMap = [];

    /// <summary>
    /// Keyed by INI key without regard to case, as IniFile stores keys upper-cased.
    /// </summary>
    private readonly Dictionary<string, KeyInfo> _keys = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Keys in the order their properties were given, for getKeys.
    /// </summary>
    private readonly List<string> _keyOrder = [];

    /// <summary>
    /// When true, keys marked [SensitiveUserData] are closed to remote reads and writes.
    /// </summary>
    private readonly bool _hideSensitiveData;

    public event EventHandler<SettingsChangedEventArgs>? OnChanged;

    /// <param name="blockName">The INI section; callers pass it upper-cased as IniFile stores it.</param>
    /// <param name="hideSensitiveData">Whether [SensitiveUserData] keys stay closed to the remote interface.</param>
    /// <param name="properties">The properties of the derived class; those with [Setting] define the keys.</param>
    protected SettingBase(string blockName, bool hideSensitiveData, PropertyInfo[] properties)
    {
        _blockname = blockName;
        _hideSensitiveData = hideSensitiveData;

        foreach (var property in properties)
        {
            var setting = property.GetCustomAttribute<SettingAttribute>();
            if (setting == null)
                continue;

            _propertyKeyMap[property.Name] = setting.Key;
            if (_keys.TryAdd(setting.Key, new KeyInfo(setting,
                    property.GetCustomAttributes<BaseValidationAttribute>().FirstOrDefault(),
                    property.IsDefined(typeof(SensitiveUserDataAttribute)))))
            {
                _keyOrder.Add(setting.Key);
            }
        }
    }

    public string Block => _blockname;

    /// <summary>
    /// Takes a raw INI key. Derived classes may put their own parsing in front.
    /// </summary>
    public virtual string this[string key]
    {
        get => GetValue(_blockname, key);
        set => changeValue(_blockname, key, value);
    }

    /// <summary>
    /// The stored text, or the validator's default when the key is not in the section (a key
    /// without a validator then reads as "").
    /// </summary>
    protected string GetValue(string block, string key)
    {
        lock (_iniLock)
        {
            if (IniFile.Instance.HasKey(block, key))
                return IniFile.Instance.GetKeyValue(block, key);
        }

        return getValidator(key)?.DefaultValue ?? string.Empty;
    }

    /// <summary>
    /// Writes the value into the section without saving the file. OnChanged is raised only when
    /// the value read before differs.
    /// </summary>
    protected void changeValue(string block, string key, string value)
    {
        string oldValue;
        lock (_iniLock)
        {
            oldValue = GetValue(block, key);
            IniFile.Instance.SetKeyValue(block, key, value);
        }

        if (oldValue != value)
            OnChanged?.Invoke(this, new SettingsChangedEventArgs(block, key, oldValue, value));
    }

    /// <summary>
    /// Whether the key is physically present in the section, whatever its default.
    /// </summary>
    protected bool HasSetting(string block, string key)
    {
        lock (_iniLock)
        {
            return IniFile.Instance.HasKey(block, key);
        }
    }

    /// <summary>
    /// True when the key is absent or holds exactly its validator's default text.
    /// </summary>
    protected bool IsDefaultValue(string key)
    {
        if (!HasSetting(_blockname, key))
            return true;

        var validator = getValidator(key);
        return validator != null && GetValue(_blockname, key) == validator.DefaultValue;
    }

    public IEnumerable<string> getKeys()
    {
        return _keyOrder.AsReadOnly();
    }

    /// <summary>
    /// False for unknown keys, for keys declared with allowRemoteModifications false and, when
    /// sensitive data is hidden, for [SensitiveUserData] keys.
    /// </summary>
    public bool AllowRemoteAccess(string key)
    {
        if (key == null || !_keys.TryGetValue(key, out var info))
            return false;

        return info.Setting.AllowRemoteModifications && !(_hideSensitiveData && info.Sensitive);
    }

    /// <summary>
    /// Null for unknown keys and for keys without a validation attribute.
    /// </summary>
    public BaseValidationAttribute? getValidator(string key)
    {
        return key != null && _keys.TryGetValue(key, out var info) ? info.Validator : null;
    }

    public bool IsAdvancedSetting(string key)
    {
        return key != null && _keys.TryGetValue(key, out var info) && info.Setting.IsAdvancedSetting;
    }

    /// <summary>
    /// The resource text named by the key's description key, with "++" standing for the key
    /// itself. Null when the key is unknown, names no description or the resource is missing.
    /// </summary>
    public string? GetDescription(string key)
    {
        if (key == null || !_keys.TryGetValue(key, out var info) || string.IsNullOrEmpty(info.Setting.DescriptionKey))
            return null;

        return Resources.ResourceManager.GetString(info.Setting.DescriptionKey.Replace("++", key));
    }

    /// <summary>
    /// The section as stored, one "KEY=VALUE" line per key after a "[BLOCK]" line, with the values
    /// of [SensitiveUserData] keys replaced so that the text can go into logs and error reports.
    /// </summary>
    public string Anonymize()
    {
        var result = new StringBuilder();
        result.AppendLine("[" + _blockname + "]");

        lock (_iniLock)
        {
            var section = IniFile.Instance.GetSection(_blockname);
            if (section == null)
                return result.ToString();

            foreach (var key in section.Keys)
            {
                bool sensitive = _keys.TryGetValue(key.Name, out var info) && info.Sensitive;
                result.AppendLine(key.Name + "=" + (sensitive && !string.IsNullOrEmpty(key.Value) ? HIDDEN_VALUE : key.Value));
            }
        }

        return result.ToString();
    }
}
