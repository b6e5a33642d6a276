/*
 * One building of the idle game: its level, the income it makes now and the income its next level
 * adds (per second), and the prices of the next 1, 10, 25 and 100 levels.
 */
using System.Numerics;

namespace TorleLix.Common;

public class IdleGameBuilding(IdleGameBuildingType type)
{
    /// <summary>
    /// The upgrade steps the game sells, largest first.
    /// </summary>
    private static readonly int[] Steps = [100, 25, 10, 1];

    public IdleGameBuildingType Type { get; } = type;

    public int Level { get; internal set; }

    public BigInteger Income { get; internal set; }

    public BigInteger NextLevelIncome { get; internal set; }

    /// <summary>
    /// Price of the next levels, by the number of levels bought at once (1, 10, 25, 100).
    /// </summary>
    internal Dictionary<int, BigInteger> Prices { get; } = Steps.ToDictionary(s => s, _ => BigInteger.Zero);

    public BigInteger NextLevelPrice => Prices[1];

    /// <summary>
    /// The price of the largest upgrade step the money pays for; 0 when not even one level is
    /// affordable.
    /// </summary>
    public BigInteger LargestPossibleUpgrade(BigInteger money) =>
        Steps.Select(s => Prices[s]).FirstOrDefault(price => price > 0 && price <= money);
}
