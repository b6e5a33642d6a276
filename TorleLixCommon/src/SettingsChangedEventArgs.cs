/*
 * Carries to change handlers which setting changed, named by block and key, together with its old
 * and new values as text.
 */
namespace TorleLix.Common;

/// <summary>
/// Event triggered when a setting is updated
/// </summary>
public class SettingsChangedEventArgs : EventArgs
{
	/// <summary>
	/// Only the block is required; key and values default to empty strings, so a notice may name
	/// just a block.
	/// </summary>
	public SettingsChangedEventArgs(string block, string key = "", string valueOld = "", string valueNew = "")
	{
		Block = block;
		Key = key;
		ValueOld = valueOld;
		ValueNew = valueNew;
	}

	public string Block { get; set; }
	public string Key { get; set; }
	public string ValueOld { get; set; }
	public string ValueNew { get; set; }
}
