/*
 * Holds a rune's type and value, decoded from an item record's attribute pairs.
 */
namespace TorleLix.Common;

public sealed class Rune {
	public RuneType RuneType;
	public int      Value;
}
