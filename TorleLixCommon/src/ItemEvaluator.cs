/*
 * Judges whether an item or gem helps a fighter, and measures how much it helps. The usefulness
 * checks are quick rules based on class main attribute, stamina, epic value and an optional luck
 * cap tied to level. The boost checks build copies of the candidate, the current item and a
 * weakened baseline. They hand these to the fight simulator against the account's simulator
 * enemies and read the first result. Companions are scored with their owning account's enemies and
 * skill bonuses.
 */
using System;

namespace TorleLix.Common;

public class ItemEvaluator : IItemEvaluator {
	/// <summary>
	/// Constitution, all-type and legendary gems always count as useful. A main-attribute gem
	/// counts only for the matching main class. A luck gem must keep luck × 5 / (2 × (level +
	/// allowed level difference)) at or below 50. For example, luck 300 + gem 50 at level 100 with
	/// difference 10 gives 1750 / 220 ≈ 7.95, which passes.
	/// </summary>
	private static bool IsGemUseFulFor(EquippableFighter p, Gem g, Gem old = null) {
		if(g.GemType == GemType.Constitution)
			return true;
		if(g.GemType == GemType.Luck) {
			if(GlobalSettings.Settings.RestrictLuckItems) {
				var luck = p.getLuck();
				// The old gem's value is subtracted only if it also gave luck, because the new gem
				// replaces it.
				luck = old is null or {GemType: not (GemType.Luck or GemType.All)} ? luck + g.Value : luck + g.Value - old.Value;
				var maxlevel = p.getLevel() + GlobalSettings.Settings.RestrictLuckItemsLevelDiff;
				if(luck * 5.0 / (maxlevel * 2) > 50.0)
					return false;
				return true;
			}
			return true;
		}
		if(g.GemType == GemType.Strength && p.GetClass().MainClassType() == ClassType.Warrior)
			return true;
		if(g.GemType == GemType.Dexterity && p.GetClass().MainClassType() == ClassType.Scout)
			return true;
		if(g.GemType == GemType.Intelligence && p.GetClass().MainClassType() == ClassType.Mage)
			return true;
		if(g.GemType == GemType.All)
			return true;
		return g.GemType == GemType.Legendary;
	}

	/// <summary>
	/// A null or unequippable item is never useful, and any item is useful for an empty slot. Epic
	/// value or stamina is always enough. Luck counts only if the new total stays under the cap and
	/// the item gives more luck than the old item plus its luck or all-type gem. Otherwise the item
	/// needs the class main attribute, or no main attributes at all.
	/// </summary>
	private static bool IsItemUseFulFor(EquippableFighter p, Item i, Item old) {
		if(i == null || !p.canEquipItem(i))
			return false;
		if(old == null)
			return true;
		if(i.EpicValue > 0)
			return true;
		if(i.Stamina > 0)
			return true;
		if(i.Luck > 0) {
			if(!GlobalSettings.Settings.RestrictLuckItems)
				return true;
			var luck = p.getLuck();
			var oldLuck = old.Luck;
			if (old.Gem != null) {
				if(old.Gem.GemType == GemType.Luck || old.Gem.GemType == GemType.All)
					oldLuck += old.Gem.Value;
			}
			luck = luck + i.Luck - oldLuck;
			var maxlevel = p.getLevel() + GlobalSettings.Settings.RestrictLuckItemsLevelDiff;
			if(luck * 5.0 / (maxlevel * 2) <= 50.0 && i.Luck > oldLuck)
				return true;
		}
		if(i.Strength > 0 && p.GetClass().MainClassType() == ClassType.Warrior)
			return true;
		if(i.Dexterity > 0 && p.GetClass().MainClassType() == ClassType.Scout)
			return true;
		return i.Intelligence > 0 && p.GetClass().MainClassType() == ClassType.Mage || i.Strength == 0 && i.Dexterity == 0 && i.Intelligence == 0;
	}

	public bool IsUsefulFor(EquippableFighter p, Item i, Item old) {
		// A gem is judged against the gem in the old item's socket, and anything else against the
		// old item itself.
		return i is Gem g ? IsGemUseFulFor(p, g, old?.Gem) : IsItemUseFulFor(p, i, old);
	}

	public double CheckGemBoost(EquippableFighter p, Item i, Gem g) {
		if(i == null)
			return 0.0;
		// Class 0 on the item is treated as fitting every class.
		if(i.Class != p.GetClass() && i.Class != ClassType.All)
			return 0.0;
		if(i.Position == ItemType.None || i.Position == ItemType.Potion)
			return 0.0;
		IItem newItem = i.Clone();
		IItem oldItem = i.Clone();
		// The old copy gets an all-type gem of value 0, so the simulation compares the candidate
		// gem against an empty socket. Unsocketed items are compared unchanged.
		if(newItem.HasSocket) {
			newItem.changeGem(g);
			oldItem.changeGem(new Gem(GemType.All, 0, 0));
		}
		var fightSimulator = IFightSimulator.Instance;
		var account = GetAccount(p);
		return fightSimulator.checkItem(
			p, (newItem, i, oldItem), account.SimulatorEnemies, account.getSkillBoni(), (DSkillJar.Empty, DSkillJar.Empty), null, ItemType.None,
			!GlobalSettings.Settings.EnableNewSimulation ? SimulationType.Normal : SimulationType.AfterLastChange)[0];
	}

	/// <summary>
	/// A companion uses its owning account. Any other fighter gives null.
	/// </summary>
	private static Account GetAccount(EquippableFighter p) {
		if(p is Account account) return account;
		if(p is Companion companion) return companion.Account;
		return null;
	}

	/// <summary>
	/// Returns 999.99 when the slot is empty, since any item then counts as an upgrade. Otherwise
	/// it simulates the candidate against the current item and its zeroed clone on a copy of the
	/// fighter. The result is ×100, rounded to two places and capped at 999.99, so 0.1234 becomes
	/// 12.34. A simulation failure gives -999.99.
	/// </summary>
	public double CheckItemBoost(EquippableFighter p, Item i, ItemType position = ItemType.None, bool checkAllPossibleSlots = false,
		bool considerGem = false, bool reportValues = false) {
		if(i == null || i.Position == ItemType.None || i.Position == ItemType.Potion)
			return 0.0;
		if(!p.canEquipItem(i))
			return 0.0;
		var boost = 999.99;
		var fightSimulator = IFightSimulator.Instance;
		var account = GetAccount(p);
		var worn = p.getItem(position == ItemType.None ? i.Position : position);
		if (worn == null)
			return 999.99;
		IItem baseline = worn.Clone(true);
		var fighterCopy = p.Copy(true);
		var g = new Gem(GemType.All, 0, account.Settings.GetGemValueForBetterItemsCheck());
		try {
			var values = fightSimulator.checkItem(
				fighterCopy, (WithGem(i, g, considerGem), WithGem(worn, g, considerGem), baseline), account.SimulatorEnemies, account.getSkillBoni(), (DSkillJar.Empty, DSkillJar.Empty), g, position,
				!GlobalSettings.Settings.EnableNewSimulation ? SimulationType.Normal : SimulationType.AfterLastChange);
			if (reportValues)
				Report(account, p, i, values);
			boost = Math.Min(boost, Math.Round(values[0] * 100.0, 2));
		} catch(FightSimException) {
			return -999.99;
		}
		// An assassin's weapon can also go in the shield slot, so that slot is simulated as well
		// and the larger score is kept.
		if (checkAllPossibleSlots && i.Position == ItemType.Weapon && p.GetClass() == ClassType.Assassin) {
			worn = p.getItem(ItemType.Shield);
			if (worn == null)
				return 999.99;
			IItem shieldBaseline = worn.Clone(true);
			double shieldBoost;
			try {
				shieldBoost = Math.Min(999.99, Math.Round(fightSimulator.checkItem(
					fighterCopy, (WithGem(i, g, considerGem), WithGem(worn, g, considerGem), shieldBaseline), account.SimulatorEnemies, account.getSkillBoni(), (DSkillJar.Empty, DSkillJar.Empty), g, ItemType.Shield,
					!GlobalSettings.Settings.EnableNewSimulation ? SimulationType.Normal : SimulationType.AfterLastChange)[0] * 100.0, 2));
			} catch(FightSimException) {
				return -999.99;
			}
			if(shieldBoost > boost)
				boost = shieldBoost;
		}
		return boost;
	}

	/// <summary>
	/// Without considerGem a socketed item is judged with the average gem g in its socket, whatever
	/// it holds, so only having a socket counts; with considerGem the item is taken as it is.
	/// </summary>
	private static IItem WithGem(Item item, Gem g, bool considerGem) {
		if (considerGem || !item.HasSocket)
			return item;
		var copy = item.Clone();
		copy.changeGem(g);
		return copy;
	}

	/// <summary>
	/// Logs the scores checkItem returned: boost, candidate, worn item and baseline.
	/// </summary>
	private static void Report(Account account, EquippableFighter p, Item i, double[] values) =>
		account.Log.writeLog($"{p.getName()}: {i} scores {string.Join(" / ", values.Skip(1).Select(v => v.ToString("0.####")))} (candidate / worn / baseline), boost {values[0] * 100.0:0.##}%",
			LogWeight.Debug, LogSource.Equipment);
}
