/*
 * Exposes a settings block for remote reading, editing and metadata lookup, limited to keys for
 * which AllowRemoteAccess returns true. Reads take a one-time snapshot of key/value pairs into a
 * lazily built list. A post is deserialized into a RemoteSettings whose Settings setter takes the
 * posted list; each entry is validated, written into the block, and an ini save is requested.
 */
using System.ServiceModel;
using TorleLix.Common;

namespace TorleLix.Remote.Data;

[RemoteAccess(HttpMethod.OPTIONS | HttpMethod.GET | HttpMethod.POST)]
public class RemoteSettings : RemoteBaseClass
{
    public class RemoteSettingEntry : RemoteBaseClass
    {
        [DataMember(false)]
        public string Key { get; set; }

        [DataMember(false)]
        public string Value { get; set; }

        public RemoteSettingEntry() : base(nameof(RemoteSettingEntry))
        {
        }
    }

    public class RemoteSettingMeta : RemoteBaseClass
    {
        [DataMember(false)]
        public string Key { get; set; }
        
        [DataMember(false)]
        public bool IsAdvancedSetting { get; set; }
        
        [DataMember(false)]
        public string ValidationName { get; set; }

        [DataMember(false)]
        public Dictionary<string, object> ValidationParameter { get; set; }
        
        [DataMember(false)]
        public string Description { get; set; }

        public RemoteSettingMeta() : base(nameof(RemoteSettingMeta))
        {
        }
    }
    
    private readonly SettingBase _block;

    [DataMember(false)]
    public List<RemoteSettingEntry> Settings
    {
        get => _settings.Value;
        // Wrapping the given list in a new Lazy is how deserialized posts carry their entries.
        set => _settings = new Lazy<List<RemoteSettingEntry>>(() => value);
    }

    /// <summary>
    /// A parameterless Lazy yields an empty list, so an instance built without a block reads as
    /// having no settings.
    /// </summary>
    private Lazy<List<RemoteSettingEntry>> _settings = new();

    public RemoteSettings() : base(nameof(RemoteSettings))
    {
    }
    private List<RemoteSettingEntry> GetSettings()
    {
        return _block.getKeys()
                               .Where(k => _block.AllowRemoteAccess(k))
                               .Select(k => new RemoteSettingEntry
                               {
                                   Key = k,
                                   Value = _block[k],
                               })
                               .ToList();
    }
    
    public RemoteSettings(SettingBase setting) : base(nameof(RemoteSettings))
    {
        _block = setting;
        // The list is read from the block only on first access and then cached, so later changes
        // to the block don't show up in this instance.
        _settings = new Lazy<List<RemoteSettingEntry>>(GetSettings);
    }

    protected override object HttpPostInternal(string json, string propertyName, string propertyIndex)
    {
        List<RemoteSettingEntry> settings = Deserialize<RemoteSettings>(json).Settings;
        
        foreach (var e in settings)
        {
            // Posted keys not open to remote access are skipped. A failed validation returns an
            // error at once; entries before it stay written and no save is requested.
            if (!_block.AllowRemoteAccess(e.Key)) continue;

            var validator = _block.getValidator(e.Key);
            if (validator != null && !validator.Validate(e.Value))
                return new RemoteException(new ArgumentException());
            _block[e.Key] = e.Value;
        }

        IniFile.Instance.RequestSave();
        
        return this;
    }

    [Comment("returns the validation rules and description of each setting")]
    [OperationContract]
    public List<RemoteSettingMeta> GetMetaInfo()
    {
        // Unlike Settings, this is rebuilt on every call; keys without a validator get a null name
        // and null parameters.
        return _block.getKeys()
                     .Where(k => _block.AllowRemoteAccess(k))
                     .Select(k => new RemoteSettingMeta
                     {
                         Key = k,
                         ValidationName = _block.getValidator(k)?.ValidationName,
                         ValidationParameter = _block.getValidator(k)?.ValidationRestrictions,
                         IsAdvancedSetting = _block.IsAdvancedSetting(k),
                         Description = _block.GetDescription(k),
                     })
                     .ToList();
    }
}
