/*
 * Marks a property as a configurable setting and carries the metadata used when settings are
 * listed or changed: its config key, a resource key for its description, whether remote changes
 * are allowed, and whether it belongs to the advanced tab.
 */
namespace TorleLix.Common;

/// <summary>
/// Only one may sit on a property, and it is not inherited by overrides. The setters are private,
/// so every value is fixed once the constructor has run.
/// </summary>
[AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
public class SettingAttribute : Attribute
{
	/// <param name="key">This will be the key in the config interface (The part between &lt;block&gt; and &lt;/block&gt;)</param>
	/// <param name="descriptionKey">The key in Resources.resx which will serve as the description of this setting. Use ++ as placeholder for the key.</param>
	/// <param name="allowRemoteModifications">If false, the setting can not be changed via the remote interface. The setting console can't write this setting if this is false</param>
	/// <param name="isAdvancedSetting">If true, the setting will only be visible in the advanced settings tab</param>
	public SettingAttribute(string key, bool allowRemoteModifications = true, bool isAdvancedSetting = false, string descriptionKey="")
	{
		Key = key;
		// Left empty when no description key is passed.
		DescriptionKey = descriptionKey;
		AllowRemoteModifications = allowRemoteModifications;
		IsAdvancedSetting = isAdvancedSetting;
	}

	public string Key { get; private set; }
	public string DescriptionKey
	{
		get;private set;
	}
	public bool AllowRemoteModifications { get; private set; }
	public bool IsAdvancedSetting { get; private set; }
}
