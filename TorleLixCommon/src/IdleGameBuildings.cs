/*
 * The idle game of one account: money, runes (owned, and gained by sacrificing now) and the ten
 * buildings, plus the upgrade strategy and the sacrifice target the settings ask for. Account
 * applies the server's "idlegame" part through Update: money/runes/availableRunes, then for each
 * building from Seat to Toilet level/income/nextLevelIncome/price1/price10/price25/price100
 * (incomes per second).
 */
using System.Numerics;

namespace TorleLix.Common;

public class IdleGameBuildings
{
    private const int BuildingFields = 7;

    private readonly Account _account;

    public IdleGameBuildings(Account account)
    {
        _account = account;
        Buildings = Enum.GetValues<IdleGameBuildingType>()
            .Where(t => t != IdleGameBuildingType.RunesCount)
            .ToDictionary(t => t, t => new IdleGameBuilding(t));
    }

    public BigInteger Money { get; private set; }

    /// <summary>
    /// Runes owned.
    /// </summary>
    public BigInteger Runes { get; private set; }

    /// <summary>
    /// Runes a sacrifice would bring now.
    /// </summary>
    public BigInteger AvailableRunes { get; private set; }

    public Dictionary<IdleGameBuildingType, IdleGameBuilding> Buildings { get; }

    /// <summary>
    /// Null until updateStrategyIfNeeded has run.
    /// </summary>
    public IdleGameStrategy? Strategy { get; private set; }

    /// <summary>
    /// Makes the strategy the settings ask for, unless it is already in use; force makes a new one
    /// in any case (after a sacrifice every building starts again).
    /// </summary>
    public void updateStrategyIfNeeded(bool force = false)
    {
        var wanted = _account.Settings.IdleGameBuildStrategy;
        if (force || Strategy == null || Strategy.Type != wanted)
        {
            Strategy = new IdleGameStrategy(wanted);
        }
    }

    /// <summary>
    /// Runes a sacrifice must bring to be worth it. SimpleIncreasing: IdleGameSacrificeStatic runes
    /// for the first sacrifice, afterwards IdleGameSacrificeIncreasing percent of the runes owned,
    /// but at least IdleGameSacrificeIncreasingMin percent.
    /// </summary>
    public BigInteger getSacrificeTarget()
    {
        var settings = _account.Settings;
        return settings.IdleGameSacrificeStrategy switch
        {
            IdleGameSacrificeStrategy.SimpleIncreasing => Runes <= 0
                ? settings.IdleGameSacrificeStatic
                : Runes * Math.Max(settings.IdleGameSacrificeIncreasing, settings.IdleGameSacrificeIncreasingMin) / 100,
            _ => throw new InvalidOperationException($"Unknown sacrifice strategy {settings.IdleGameSacrificeStrategy}")
        };
    }

    public void Update(string raw)
    {
        var data = SFTools.MakeList(raw);
        var buildings = Buildings.Values.OrderBy(b => b.Type).ToList();
        if (data.Count < 3 + buildings.Count * BuildingFields)
        {
            throw new FormatException($"The idle game part has {data.Count} values, {3 + buildings.Count * BuildingFields} expected");
        }

        BigInteger Big(int index) => SFTools.ConvertToBigInt(data[index], BigInteger.Zero);

        Money = Big(0);
        Runes = Big(1);
        AvailableRunes = Big(2);
        for (var i = 0; i < buildings.Count; i++)
        {
            var offset = 3 + i * BuildingFields;
            var building = buildings[i];
            building.Level = SFTools.ConvertToInt32(data[offset]);
            building.Income = Big(offset + 1);
            building.NextLevelIncome = Big(offset + 2);
            building.Prices[1] = Big(offset + 3);
            building.Prices[10] = Big(offset + 4);
            building.Prices[25] = Big(offset + 5);
            building.Prices[100] = Big(offset + 6);
        }
    }
}
