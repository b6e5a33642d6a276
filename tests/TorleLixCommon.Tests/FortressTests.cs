using TorleLix.Common;
using Xunit;

namespace TorleLix.Tests;

/// <summary>
/// Fortress fights of an account started against the game-server stand-in (the first check comes
/// 30 to 89 seconds after the account is made), its gathering, and the fortress's own checks on an
/// account without a server; its settings need no account.
/// </summary>
public class FortressTests
{
    [Fact]
    public void CounterattackScanPicksTheSenderOfAFortressAttack()
    {
        using var processes = new Processes();
        var port = Processes.FreePort();
        var data = AccountTests.SampleData();
        var character = Path.Combine(data, "hero.txt");
        var text = File.ReadAllText(character);
        var lookUp = text.Split('\n').Single(l => l.StartsWith("PlayerLookAt>otherplayer:"));
        // mordred's fortress attack can be countered with the one soldier the server advises;
        // the current enemy (lancelot, 28 advised) is not attacked, and no free reroll is due.
        File.WriteAllText(character, text
            .Replace("\ncombatloglist:", "\ncombatloglist:9003,mordred,0,9,1767259000,0;")
            .Replace("/1767261540/81234/", "/1767265200/81234/")
            + "\n" + lookUp.Replace("PlayerLookAt>otherplayer:81234/lancelot/", "PlayerLookAt:mordred>otherplayer:50212/mordred/").Replace("/28/2400/1100/", "/1/2400/1100/") + "\n");
        processes.StandIn("GameServer", port, data);
        var acc = AccountTests.NewAccount(port);
        acc.Settings.FortressAttacks = true;
        acc.Settings.FortressAttackUseCombatlogForReroll = true;
        acc.Settings.FortressAttackType = FortressAttackType.OneSoldier;

        acc.start(CancellationToken.None);
        Processes.WaitFor(() => AccountTests.Commands(data).Contains("FortressAttack:"), 120);
        acc.stop();
        var commands = AccountTests.Commands(data);
        Assert.Contains("PlayerLookAt:81234", commands);
        Assert.Contains("PlayerCombatLogMark:9003/1", commands);
        Assert.Contains("PlayerLookAt:mordred", commands);
        Assert.Contains("FortressEnemy:0/9003", commands);
        Assert.Contains("FortressAttack:1\n", commands.Replace("\r", ""));
        acc.Settings.delete();
    }

    [Fact]
    public void OpponentWithMoreLootThanTheMinimumIsAttacked()
    {
        using var processes = new Processes();
        var port = Processes.FreePort();
        var data = AccountTests.SampleData();
        var character = Path.Combine(data, "hero.txt");
        // lancelot, the current enemy, is advised at one soldier; his loot (2400 wood, 1100 stone) is
        // about 3% of hero's stores (80000, 40000).
        File.WriteAllLines(character, File.ReadAllLines(character)
            .Select(l => l.StartsWith("PlayerLookAt>otherplayer:") ? l.Replace("/28/2400/1100/", "/1/2400/1100/") : l));
        processes.StandIn("GameServer", port, data);
        var acc = AccountTests.NewAccount(port);
        acc.Settings.FortressAttacks = true;
        acc.Settings.FortressAttacksOnlyIfWorth = true;
        acc.Settings.FortressAttacksMinResourcesEnable = true;
        acc.Settings.FortressAttacksMinResourcesWood = 1;
        acc.Settings.FortressAttacksMinResourcesStone = 1;

        acc.start(CancellationToken.None);
        Processes.WaitFor(() => AccountTests.Commands(data).Contains("FortressAttack:") || AccountTests.Commands(data).Contains("FortressEnemy:"), 120);
        acc.stop();
        Assert.Contains("FortressAttack:1\n", AccountTests.Commands(data).Replace("\r", ""));
        acc.Settings.delete();
    }

    [Fact]
    public void BuildingUpgradeGathersTheStoneThatCoversItsCost()
    {
        using var processes = new Processes();
        var port = Processes.FreePort();
        var data = AccountTests.SampleData();
        processes.StandIn("GameServer", port, data);
        var acc = AccountTests.NewAccount(port);
        acc.Settings.UpgradeFortressBuilding = true;
        Assert.True(acc.login().Item1);

        // No stone saved and 9000 in the quarry's store; the next building costs 500 stone alone.
        acc.Fortress.Resources[FortressItemType.Stone].Saved = 0;
        var building = acc.Fortress.GetNextFortressBuilding();
        building.Costs = new() { [CostType.Time] = 0, [CostType.Silver] = 0, [CostType.Wood] = 0, [CostType.Stone] = 500 };

        acc.Taskers.Fortress.doBuildingUpgrade();
        Assert.Contains("FortressGather:2", AccountTests.Commands(data));
        acc.logout();
        acc.Settings.delete();
    }

    /// <summary>
    /// Fortress level 5 with a wood cutter at level 1 that an even build order would upgrade; the
    /// other buildings have no prices and so can't be upgraded.
    /// </summary>
    private static Account FortressWithAWoodCutter()
    {
        var acc = AccountTests.NewAccount(Processes.FreePort());
        acc.Fortress.Buildings[FortressBuildingType.Fortress].Level = 5;
        acc.Fortress.Buildings[FortressBuildingType.Wooder].Level = 1;
        acc.Fortress.Buildings[FortressBuildingType.Wooder].Costs = new() { [CostType.Time] = 0, [CostType.Silver] = 100, [CostType.Wood] = 10, [CostType.Stone] = 10 };
        acc.Fortress.Resources[FortressItemType.Wood].MaxSave = 1000;
        acc.Fortress.Resources[FortressItemType.Stone].MaxSave = 1000;
        return acc;
    }

    [Fact]
    public void CustomBuildOrderWithoutFallbackPicksNoOtherBuilding()
    {
        var acc = FortressWithAWoodCutter();
        acc.Settings.FortressBuildingOrder = BuildingOrder.Custom;
        acc.Settings.FortressOrderPriority = [(LocalizedFortressBuildingType)FortressBuildingType.Treasury];
        acc.Settings.FortressCustomBuildingOrderFallback = false;

        Assert.Null(acc.Fortress.GetNextFortressBuilding());
        acc.Settings.delete();
    }

    [Fact]
    public void BuildingWhoseWoodExceedsTheStoreIsReportedSo()
    {
        var acc = FortressWithAWoodCutter();
        var building = acc.Fortress.Buildings[FortressBuildingType.Wooder];
        building.Costs[CostType.Wood] = 2000;

        Assert.Equal(BuildingUpgradeRequirements.ResourceStoresNotBigEnough, building.checkUpgradeRequirementsMet(false));
        acc.Settings.delete();
    }

    [Fact]
    public void StoreThatProducesNothingNeverFills()
    {
        var acc = AccountTests.NewAccount(Processes.FreePort());

        Assert.Equal(TimeSpan.MaxValue, acc.Fortress.Resources[FortressItemType.Wood].FinishDate);
        acc.Settings.delete();
    }

    [Fact]
    public void TrainingAtUnreadPricesIsNotPossible()
    {
        var acc = AccountTests.NewAccount(Processes.FreePort());

        Assert.False(acc.Fortress.Units[FortressUnitType.Soldier].TrainingPossible(2));
        acc.Settings.delete();
    }

    [Fact]
    public void MaximumSoldiersCanBeRaisedFromZero()
    {
        var settings = new Settings("FORTRESSTESTS" + Guid.NewGuid().ToString("N")) { FortressAttacksMaxSoldiers = 0 };

        settings.FortressAttacksMaxSoldiersAbsolute = 30;
        Assert.Equal(30, settings.FortressAttacksMaxSoldiers);
        settings.delete();
    }
}
