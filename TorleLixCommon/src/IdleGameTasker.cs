/*
 * Runs the idle mini-game for one account each time doIdleGame is called. It does nothing
 * below level 105 or while the feature is off, and it switches the feature off for good once runes
 * reach 10^151. Otherwise it first sacrifices runes, if that is enabled and available runes exceed
 * the sacrifice target, and then spends money on building upgrades, if that is enabled. All
 * building levels, money and runes are read from the account's shared IdleGameBuildings object.
 * Upgrades are throttled by nextUpgradeTiming, which the constructor, every upgrade round and
 * every successful sacrifice move forward.
 */
namespace TorleLix.Common;

using TorleLix.Properties;
using System;
using System.Linq;
using System.Numerics;
using System.Threading;

public class IdleGameTasker : Tasker
{
    /// <summary>
    /// Earliest time for the next upgrade round; upgrade() returns at once before it.
    /// </summary>
    private DateTime nextUpgradeTiming;
    private static readonly BigInteger ingameRuneLimit = BigInteger.Pow(10, 151);

    protected override LogSource LogSource => LogSource.Arena;

    /// <summary>
    /// Re-read from the account on every access rather than cached.
    /// </summary>
    private IdleGameBuildings idleGameBuildings => this.RefAccount.IdleGameBuildings;

    public IdleGameTasker(Account a) : base(a)
    {
        // The first delay grows by 30 seconds per account on the same server and is capped at 400.
        // For example, 5 accounts give 150, so the first round comes 150 to 224 seconds after
        // construction. 20 accounts give 600, capped to 400, so 400 to 599 seconds.
        int firstDelaySeconds = Bot.CurrentBot.ThreadSafeAccounts.Count(s => s.Server == this.RefAccount.Server) * 30;
        firstDelaySeconds = Math.Min(firstDelaySeconds, 400);

        this.nextUpgradeTiming = DateTime.Now.AddSeconds(Random.Shared.Next(firstDelaySeconds, (int)(firstDelaySeconds * 1.5d)));
    }

    public void doIdleGame()
    {
        if (this.RefAccount.Level < 105 || !this.RefAccount.Settings.IdleGameActive)
        {
            return;
        }

        // Reaching the limit turns the feature off in the settings. RequestSave only flags the
        // change; the INI saver thread writes it within about 30 seconds.
        if (this.idleGameBuildings.Runes >= ingameRuneLimit)
        {
            this.RefAccount.Settings.IdleGameActive = false;
            IniFile.Instance.RequestSave();

            this.RefAccount.Log.writeLog(Resources.IdleGameFinished, LogWeight.Info, LogSource.Arena);
            return;
        }

        // Sacrifice runs before upgrade on purpose. A successful sacrifice sets nextUpgradeTiming
        // 75 seconds ahead, so the upgrade() call just below returns without doing anything.
        if (this.RefAccount.Settings.IdleGameSacrificeActive && this.checkSacrificeNeed())
        {
            this.sacrifice();
        }

        if (this.RefAccount.Settings.IdleGameBuildingActive)
        {
            this.upgrade();
        }
    }

    private void upgrade()
    {
        if (DateTime.Now < nextUpgradeTiming)
        {
            return;
        }

        this.idleGameBuildings.updateStrategyIfNeeded();

        // RunesCount is left out, so it is neither snapshotted nor reported.
        var buildings = Enum.GetValues<IdleGameBuildingType>()
                            .Where(a => a != IdleGameBuildingType.RunesCount)
                            .ToList();
        // Levels are snapshotted before the loop so the grouped report below can log how many
        // levels each building gained.
        var oldLevel = buildings.ToDictionary(a => a, a => this.idleGameBuildings.Buildings[a].Level);

        // Sends at most IdleGameBuildingMaxCommands commands, and asks the strategy for a building
        // again on each pass.
        for (int i = 0; i < this.RefAccount.Settings.IdleGameBuildingMaxCommands; i++)
        {
            IdleGameBuildingType building = this.idleGameBuildings.Strategy.getNextBuilding(this.idleGameBuildings);

            BigInteger largestUpgrade = this.idleGameBuildings.Buildings[building].LargestPossibleUpgrade(this.idleGameBuildings.Money);
            // When the chosen building cannot be afforded with the current money, the round ends.
            // No other building is tried.
            if (largestUpgrade == 0)
            {
                break;
            }

            Response response = this.RefAccount.Send(new IdleIncreaseCommand(building, -1));
            // An error stops the loop, but the level report and the rescheduling below still run.
            if (response.IsError)
            {
                this.RefAccount.Log.writeLog("Error occured during upgrading building " + building.ToString() + ": " + response.ErrorString, LogWeight.Error, LogSource.Arena);
                break;
            }

            if (!GlobalSettings.Settings.IdleGameGroupLog)
            {
                this.RefAccount.Log.writeLog(string.Format(Resources.IdleGameBuildingUpgrade, building.ToString(), this.idleGameBuildings.Buildings[building].Level), LogWeight.Info, LogSource.Arena);
            }

            Thread.Sleep(Random.Shared.Next(5, 25));
        }

        // This grouped report always runs. When IdleGameGroupLog is off, each step is also logged
        // above.
        foreach (var building in buildings)
        {
            var levelCount = this.idleGameBuildings.Buildings[building].Level - oldLevel[building];
            if (levelCount != 0)
            {
                this.RefAccount.Log.writeLog(string.Format(Resources.IdleGameBuildingUpgrades, levelCount, building.ToString(), this.idleGameBuildings.Buildings[building].Level), LogWeight.Info, LogSource.Arena);
            }
        }

        int min = this.RefAccount.Settings.IdleGameBuildingDelayMin;
        int max = this.RefAccount.Settings.IdleGameBuildingDelayMax;

        // If min is greater than max, min becomes max. Next's upper bound is exclusive, so min=5,
        // max=10 gives 5 to 9 minutes, and min=30, max=10 gives Next(10,10) = 10 minutes.
        min = Math.Min(min, max); // make sure min is smaller than max

        this.nextUpgradeTiming = DateTime.Now.AddMinutes(Random.Shared.Next(min, max));
    }

    public void sacrifice()
    {
        // Available runes are read before the command so the log can show the amount sacrificed
        // next to the rune total afterwards.
        BigInteger runes = this.idleGameBuildings.AvailableRunes;

        Response response = this.RefAccount.Send(new IdlePrestigeCommand());

        // On error, neither the strategy nor the timing is changed.
        if (response.IsError)
        {
            this.RefAccount.Log.writeLog("Error occured during sacrificing runes: " + response.ErrorString, LogWeight.Error, LogSource.Arena);
            return;
        }

        this.RefAccount.Log.writeLog(string.Format(Resources.IdleGameSacrificing, runes, this.idleGameBuildings.Runes), LogWeight.Info, LogSource.Arena);
        this.idleGameBuildings.updateStrategyIfNeeded(true);
        this.nextUpgradeTiming = DateTime.Now.AddSeconds(75); // = 1:15
    }

    private bool checkSacrificeNeed()
    {
        // Returns true only when at least one rune is available and the available runes are
        // strictly greater than the target.
        if (this.idleGameBuildings.AvailableRunes < 1)
        {
            return false;
        }

        return this.idleGameBuildings.AvailableRunes > this.idleGameBuildings.getSacrificeTarget();
    }
}
