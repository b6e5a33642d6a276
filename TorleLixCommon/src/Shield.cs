/*
 * Reads a shield from raw item data, taking its block chance from the sixth value.
 */
namespace TorleLix.Common;

public class Shield : Item
{
	public int BlockChance { get; private set; }

	public Shield(long[] data) : base(data)
	{
		BlockChance = (int)data[5];
	}
}
