/*
 * Picks the idle game building to upgrade next. TimeOptimal takes the building whose next level
 * pays back soonest: the time until the money for it is there (at the current income) plus the
 * time its added income needs to earn its price.
 */
using System.Numerics;

namespace TorleLix.Common;

public class IdleGameStrategy(IdleGameStrategyType type)
{
    public IdleGameStrategyType Type { get; } = type;

    public IdleGameBuildingType getNextBuilding(IdleGameBuildings game) => Type switch
    {
        IdleGameStrategyType.TimeOptimal => TimeOptimal(game),
        _ => throw new InvalidOperationException($"Unknown idle game strategy {Type}")
    };

    private static IdleGameBuildingType TimeOptimal(IdleGameBuildings game)
    {
        var income = game.Buildings.Values.Aggregate(BigInteger.Zero, (sum, b) => sum + b.Income);

        double Seconds(BigInteger amount, BigInteger perSecond) =>
            amount <= 0 ? 0 : perSecond <= 0 ? double.PositiveInfinity : (double)amount / (double)perSecond;

        // Buildings without a price are not for sale (yet); the first building serves when none is.
        return game.Buildings.Values
            .Where(b => b.NextLevelPrice > 0)
            .OrderBy(b => Seconds(b.NextLevelPrice - game.Money, income) + Seconds(b.NextLevelPrice, b.NextLevelIncome))
            .ThenBy(b => b.Type)
            .Select(b => b.Type)
            .DefaultIfEmpty(IdleGameBuildingType.Seat)
            .First();
    }
}
