/*
 * Contract for judging items and gems for an EquippableFighter. Instance creates one ItemEvaluator
 * lazily and thread-safely on first access and shares it across the process.
 */
using System;

namespace TorleLix.Common;
public interface IItemEvaluator
{
    // Provides even before the evaluator instance is created the possibility to reset (because of its update process
    // that need to be done in a hole and evaluator depending on the evaluator data)
    private static readonly Lazy<IItemEvaluator> _instance = new Lazy<IItemEvaluator>(() =>
    {
        return new ItemEvaluator();
    });

    public static IItemEvaluator Instance => _instance.Value;

    public bool IsUsefulFor(EquippableFighter p, Item i, Item old = null);

    public double CheckGemBoost(EquippableFighter p, Item i, Gem g);

    /// <summary>
    /// checkAllPossibleSlots and position choose which slots of p the item is checked in.
    /// considerGem counts the gems the items hold (otherwise every socket counts as an average
    /// gem); reportValues writes the simulated scores to the account log.
    /// </summary>
    public double CheckItemBoost(EquippableFighter p, Item i, ItemType position = ItemType.None, bool checkAllPossibleSlots = false,
        bool considerGem = false, bool reportValues = false);
}
