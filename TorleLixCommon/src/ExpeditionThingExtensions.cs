/*
 * How expedition things relate: the things that lead to a target (picking them up on the way lets
 * the target turn up) and the target a bounty pays for.
 */
namespace TorleLix.Common;

public static class ExpeditionThingExtensions
{
    private static readonly Dictionary<ExpeditionThing, ExpeditionThing[]> Predecessors = new()
    {
        [ExpeditionThing.ToiletPaper] = [],
        [ExpeditionThing.Dragon] = [ExpeditionThing.Bait],
        [ExpeditionThing.BurntCampfire] = [ExpeditionThing.CampFire, ExpeditionThing.Phoenix],
        [ExpeditionThing.Unicorn] = [ExpeditionThing.UnicornHorn, ExpeditionThing.Donkey, ExpeditionThing.Rainbow],
        [ExpeditionThing.Cake] = [ExpeditionThing.CupCake],
        [ExpeditionThing.WinnersPodium] = [ExpeditionThing.SmallHurdle, ExpeditionThing.BigHurdle],
        [ExpeditionThing.RevealingCouple] = [ExpeditionThing.Socks, ExpeditionThing.ClothPile],
        [ExpeditionThing.BrokenSword] = [ExpeditionThing.SwordInStone, ExpeditionThing.BentSword],
        [ExpeditionThing.Balloons] = [ExpeditionThing.Well, ExpeditionThing.Girl],
        [ExpeditionThing.RoyalFrog] = [ExpeditionThing.Prince],
        [ExpeditionThing.Klaus] = [ExpeditionThing.Hand, ExpeditionThing.Feet, ExpeditionThing.Body],
    };

    private static readonly Dictionary<ExpeditionThing, ExpeditionThing> Bounties = new()
    {
        [ExpeditionThing.ToiletPaperBounty] = ExpeditionThing.ToiletPaper,
        [ExpeditionThing.DragonBounty] = ExpeditionThing.Dragon,
        [ExpeditionThing.BurntCampfireBounty] = ExpeditionThing.BurntCampfire,
        [ExpeditionThing.UnicornBounty] = ExpeditionThing.Unicorn,
        [ExpeditionThing.WinnersPodiumBounty] = ExpeditionThing.WinnersPodium,
        [ExpeditionThing.RevealingCoupleBounty] = ExpeditionThing.RevealingCouple,
        [ExpeditionThing.BrokenSwordBounty] = ExpeditionThing.BrokenSword,
        [ExpeditionThing.BalloonsBounty] = ExpeditionThing.Balloons,
        [ExpeditionThing.RoyalFrogBounty] = ExpeditionThing.RoyalFrog,
        [ExpeditionThing.KlausBounty] = ExpeditionThing.Klaus,
    };

    /// <summary>
    /// The targets a bounty pays for; empty for anything that is no bounty.
    /// </summary>
    public static ExpeditionThing[] IsBountyFor(this ExpeditionThing thing) =>
        Bounties.TryGetValue(thing, out var target) ? [target] : [];

    /// <summary>
    /// The things that lead to a target; empty for anything that is no target.
    /// </summary>
    public static IEnumerable<ExpeditionThing> TargetPredecessors(this ExpeditionThing thing) =>
        Predecessors.TryGetValue(thing, out var things) ? things : [];
}
