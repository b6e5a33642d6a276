/*
 * Describes one fortress building, decides whether it may be upgraded, and drives the upgrade
 * through commands sent on the owning fortress's account. checkUpgradeRequirementsMet runs a fixed
 * sequence of checks and reports the first that fails: building dependencies via
 * chkRemainingBuildingDependency, maximum level from getMaxLevel, units in the training queue, a
 * running expansion, storage size, then costs. isUpgradable reduces that result to a yes or no.
 * LevelUp gates on isUpgradable and sends the start command; on certain server errors it pushes
 * the missing prerequisite onto the fortress's BuildingPriority list, and finishBuild clears the
 * finished building from that list. All state read here, such as levels, resources, gold and
 * expansion status, lives on the shared Fortress and its Account.
 */
using TorleLix.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TorleLix.Common
{
    /// <summary>
    /// Level and Costs are filled in from outside; until Costs is set, every upgrade check that
    /// gets past the dependency, level, queue and expansion checks reports missing resources.
    /// </summary>
    public class FortressBuilding
    {
        public FortressBuilding(FortressBuildingType type, Fortress fort, FortressItemType itemtype = FortressItemType.None)
        {
            this.Fortress = fort;
            this.BuildingType = type;
            this.ItemType = itemtype;
        }

        public Fortress Fortress { get; set; }

        public FortressBuildingType BuildingType { get; set; }

        public FortressItemType ItemType { get; set; }

        public Int32 Level { get; set; }

        /// <summary>
        /// Types that getMaxLevel does not list have a maximum of 0, so for them this is true at
        /// any level of zero or more.
        /// </summary>
        internal Boolean isMaxLevel => this.Level >= FortressBuilding.getMaxLevel(this.BuildingType);

        public Dictionary<CostType, Int32> Costs { get; set; }

        public Boolean IsUnitBuilding => this.BuildingType is FortressBuildingType.Guild or FortressBuildingType.Barracks or FortressBuildingType.MagicTower;

        static public String GetBuildingName(FortressBuildingType t)
        {
            // Looks up a localized name under the key "Fortress" plus the enum name, and falls
            // back to that key itself, e.g. FortressTreasury, when the resources hold no entry.
            return TorleLix.Properties.Resources.ResourceManager.GetString($"Fortress{t}") ?? $"Fortress{t}";
        }

        /// <summary>
        /// Returns 15 for the worker and the three unit buildings, 20 for the fortress and the
        /// other core buildings, 45 for the treasury, 100 for the gem mine and 0 for any other
        /// type.
        /// </summary>
        public static Int32 getMaxLevel(FortressBuildingType fortressBuildingType)
        {
            switch (fortressBuildingType)
            {
                case FortressBuildingType.Worker:
                case FortressBuildingType.Guild:
                case FortressBuildingType.Barracks:
                case FortressBuildingType.MagicTower:
                    return 15;

                case FortressBuildingType.Fortress:
                case FortressBuildingType.Wooder:
                case FortressBuildingType.Stoner:
                case FortressBuildingType.Academy:
                case FortressBuildingType.Forge:
                case FortressBuildingType.Wall:
                case FortressBuildingType.GroupBonus:
                    return 20;

                case FortressBuildingType.Treasury:
                    return 45;

                case FortressBuildingType.GemMine:
                    return 100;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure is returned, so a building that is
        /// both capped and short of wood reports BuildingIsMaxLevel. The dependency, level,
        /// Costs-null and storage checks always run when reached. includeCosts switches off both
        /// the resource and the gold check, while includeRes and includeGold switch off one each.
        /// detectInQueue and includeExpandFinishCheck drop the queue and running-expansion checks.
        /// With userAction the gold check uses Account.Gold instead of Account.EffectiveGold.
        /// </summary>
        public BuildingUpgradeRequirements checkUpgradeRequirementsMet(Boolean includeCosts, Boolean includeGold = true, Boolean includeRes = true,
                                                                              Boolean includeExpandFinishCheck = true, Boolean detectInQueue = true, Boolean userAction = false)
        {
            #region Check if Building Requirements are Met

            if (this.chkRemainingBuildingDependency(this.BuildingType) != FortressBuildingType.None)
                return BuildingUpgradeRequirements.BuildDependenciesNotMet;

            #endregion Check if Building Requirements are Met

            if (this.isMaxLevel)
                return BuildingUpgradeRequirements.BuildingIsMaxLevel;

            #region Check if in Queue

            // Only a unit building can be busy here: it counts as busy while its matching unit
            // type has at least one unit in the training queue.
            if (detectInQueue && this.buildingUnitsinQueue(this.BuildingType)) return BuildingUpgradeRequirements.BuildingBusy;

            #endregion Check if in Queue

            #region Check if another building is upgraded

            // An expansion counts as running when the fortress names an expand building and has
            // not marked it finished; this blocks every building, not only the one being expanded.
            if (includeExpandFinishCheck && !Fortress.ExpandFinishedAlready && Fortress.ExpandBuilding != FortressBuildingType.None)
                return BuildingUpgradeRequirements.AnotherBuildInProgress;

            #endregion Check if another building is upgraded

            #region Check Costs

            // A missing cost table is treated as missing resources, which also keeps the
            // dictionary lookups below from running on null.
            if (this.Costs == null)
                return BuildingUpgradeRequirements.ResourcesMissing;

            #region Check if the store is big enough

            if (this.Costs[CostType.Wood] > this.Fortress.Resources[FortressItemType.Wood].MaxSave ||
                this.Costs[CostType.Stone] > this.Fortress.Resources[FortressItemType.Stone].MaxSave)
                return BuildingUpgradeRequirements.ResourceStoresNotBigEnough;

            #endregion

            if (includeCosts)
            {
                var gold = this.Fortress.Account.EffectiveGold;

                if (userAction) gold = this.Fortress.Account.Gold;

                #region Check the current resources

                if (includeRes)
                {
                    // Either stone or wood above the saved amount is enough to fail.
                    if (this.Costs[CostType.Stone] > this.Fortress.Resources[FortressItemType.Stone].Saved ||
                       this.Costs[CostType.Wood] > this.Fortress.Resources[FortressItemType.Wood].Saved)
                        return BuildingUpgradeRequirements.ResourcesMissing;
                }
                #endregion

                #region Check the gold

                // The silver cost is divided by 100 with integer division before the comparison,
                // so a cost of 12,345 needs at least 123 gold.
                if (includeGold && this.Costs[CostType.Silver] / 100 > gold)
                    return BuildingUpgradeRequirements.GoldMissing;

                #endregion Check the gold
            }

            #endregion Check Costs

            return BuildingUpgradeRequirements.None;
        }

        public Boolean isUpgradable(Boolean includeCosts = true, Boolean includeGold = true, Boolean includeRes = true, Boolean includeExpandFinishCheck = true, Boolean detectInQueue = true, Boolean userAction = false)
        {
            return this.checkUpgradeRequirementsMet(includeCosts, includeGold, includeRes, includeExpandFinishCheck, detectInQueue, userAction) == BuildingUpgradeRequirements.None;
        }

        /// <summary>
        /// Resolves the type to the instance held in Fortress.Buildings, so the levels checked are
        /// those of the fortress's own building object.
        /// </summary>
        public FortressBuildingType chkRemainingBuildingDependency(FortressBuildingType toBeChecked)
        {
            return this.chkRemainingBuildingDependency(this.Fortress.Buildings[toBeChecked]);
        }

        private Boolean buildingUnitsinQueue(FortressBuildingType fortressBuilding)
        {
            #region Unit Building
            // A non-unit building has no training queue, so it is never reported busy.
            if (!this.Fortress.Buildings[fortressBuilding].IsUnitBuilding) return false;
            var unitType = FortressUnit.getMatchingUnitType(fortressBuilding);
            return (this.Fortress.Units[unitType].InQueue > 0);

            #endregion Unit Building
        }

        /// <summary>
        /// Maps archers to the guild, magicians to the magic tower and soldiers to the barracks;
        /// any other unit type throws ArgumentException.
        /// </summary>
        public static FortressBuildingType getMatchingBuildType(FortressUnitType unitType)
        {
            switch (unitType)
            {
                case FortressUnitType.Archer:
                    return FortressBuildingType.Guild;

                case FortressUnitType.Magicians:
                    return FortressBuildingType.MagicTower;

                case FortressUnitType.Soldier:
                    return FortressBuildingType.Barracks;

                default:
                    throw new ArgumentException($"{unitType} is no handled Unittype", nameof(unitType));
            }
        }

        /// <summary>
        /// Returns the first building that still has to be raised before toBeChecked may be
        /// upgraded, or None when nothing blocks it.
        /// </summary>
        public FortressBuildingType chkRemainingBuildingDependency(FortressBuilding toBeChecked)
        {
            if (toBeChecked.BuildingType != FortressBuildingType.Fortress)
            {
                // Except for the fortress itself, a building up to level 20 may not reach or pass
                // the fortress level, and one above 20 needs the fortress at 20. In either case
                // the fortress is named as the blocker unless it is already at its maximum of 20.
                // Example: a treasury at 5 with the fortress at 5 returns Fortress, while a
                // treasury at 30 with the fortress at 20 falls through to the switch.
                if (toBeChecked.Level <= 20 && toBeChecked.Level >= this.Fortress.Buildings[FortressBuildingType.Fortress].Level  ||
                    toBeChecked.Level > 20 && this.Fortress.Buildings[FortressBuildingType.Fortress].Level < 20)
                {
                    if (!this.Fortress.Buildings[FortressBuildingType.Fortress].isMaxLevel)
                        return FortressBuildingType.Fortress;
                }
            }

            // Each type then needs a minimum fortress level: 1 for worker, wood, stone and group
            // bonus, 2 for the treasury, 3 for the gem mine, 4 for barracks and wall, 5 for the
            // guild, 6 for the academy and 7 for the magic tower. Other types, the fortress
            // included, need nothing more.
            switch (toBeChecked.BuildingType)
            {
                case FortressBuildingType.Treasury:
                    if (this.Fortress.Buildings[FortressBuildingType.Fortress].Level >= 2) return FortressBuildingType.None;
                    return FortressBuildingType.Fortress;

                case FortressBuildingType.Academy:
                    if (this.Fortress.Buildings[FortressBuildingType.Fortress].Level >= 6) return FortressBuildingType.None;
                    return FortressBuildingType.Fortress;

                case FortressBuildingType.Barracks:
                    if (this.Fortress.Buildings[FortressBuildingType.Fortress].Level >= 4) return FortressBuildingType.None;
                    return FortressBuildingType.Fortress;

                case FortressBuildingType.Worker:
                case FortressBuildingType.Wooder:
                case FortressBuildingType.Stoner:
                case FortressBuildingType.GroupBonus:
                    if (this.Fortress.Buildings[FortressBuildingType.Fortress].Level >= 1) return FortressBuildingType.None;
                    return FortressBuildingType.Fortress;

                case FortressBuildingType.Guild:
                    if (this.Fortress.Buildings[FortressBuildingType.Fortress].Level >= 5) return FortressBuildingType.None;
                    return FortressBuildingType.Fortress;

                case FortressBuildingType.Wall:
                    if (this.Fortress.Buildings[FortressBuildingType.Fortress].Level >= 4) return FortressBuildingType.None;
                    return FortressBuildingType.Fortress;

                case FortressBuildingType.MagicTower:
                    if (this.Fortress.Buildings[FortressBuildingType.Fortress].Level >= 7) return FortressBuildingType.None;
                    return FortressBuildingType.Fortress;

                case FortressBuildingType.GemMine:
                    if (this.Fortress.Buildings[FortressBuildingType.Fortress].Level >= 3) return FortressBuildingType.None;
                    return FortressBuildingType.Fortress;

                // The forge checks its prerequisites in order and names the first one that falls
                // short: fortress 7, barracks 3, then guild, magic tower and wall at level 1 each.
                case FortressBuildingType.Forge:
                    if (this.Fortress.Buildings[FortressBuildingType.Fortress].Level < 7) return FortressBuildingType.Fortress;
                    if (this.Fortress.Buildings[FortressBuildingType.Barracks].Level < 3) return FortressBuildingType.Barracks;
                    if (this.Fortress.Buildings[FortressBuildingType.Guild].Level < 1) return FortressBuildingType.Guild;
                    if (this.Fortress.Buildings[FortressBuildingType.MagicTower].Level < 1) return FortressBuildingType.MagicTower;
                    if (this.Fortress.Buildings[FortressBuildingType.Wall].Level < 1) return FortressBuildingType.Wall;
                    return FortressBuildingType.None;

                default:
                    return FortressBuildingType.None;
            }
        }

        /// <summary>
        /// Returns true only when the start command got a non-error response; a failed check, a
        /// running expansion or any server error returns false.
        /// </summary>
        public virtual Boolean LevelUp(Boolean userAction = false)
        {
            if (!this.isUpgradable(true, userAction: userAction)) return false;

            Response response;
            // The group bonus is upgraded with its own command and skips the second
            // running-expansion check below.
            if (this.BuildingType == FortressBuildingType.GroupBonus)
            {
                response = Fortress.Account.Send(new FortressGroupBonusUpgradeCommand());
            }
            else
            {
                if (!this.Fortress.ExpandFinishedAlready && this.Fortress.ExpandBuilding != FortressBuildingType.None)
                {
                    this.Fortress.Account.Log.writeLog("Need to wait some more time before next upgrade", LogWeight.Debug, LogSource.Fortress);
                    return false;
                }
                response = Fortress.Account.Send(new FortressBuildStartCommand(this.BuildingType));
            }

            // For the three errors that name a missing higher building, that building is appended
            // to BuildingPriority once. If it is already listed, the method returns without
            // logging; otherwise it logs the new last entry and then returns false. Any other
            // error returns false at once.
            if (response.IsError)
            {
                switch (response.ErrorType)
                {
                    case ResponseType.ERR_NEED_HIGHER_GUILD:
                        if (this.Fortress.BuildingPriority.Contains(FortressBuildingType.Guild)) return false;
                        this.Fortress.BuildingPriority.Add(FortressBuildingType.Guild);
                        break;

                    case ResponseType.ERR_NEED_HIGHER_FORTRESS_OR_HEART:
                        if (this.Fortress.BuildingPriority.Contains(FortressBuildingType.Fortress)) return false;
                        this.Fortress.BuildingPriority.Add(FortressBuildingType.Fortress);
                        break;

                    case ResponseType.ERR_NEED_HIGHER_MAGETOWER:
                        if (this.Fortress.BuildingPriority.Contains(FortressBuildingType.MagicTower)) return false;
                        this.Fortress.BuildingPriority.Add(FortressBuildingType.MagicTower);
                        break;

                    default:
                        return false;
                }
                // The count is at least one here, since every path reaching this line has just
                // added an entry.
                if (this.Fortress.BuildingPriority.Count > 0)
                    this.Fortress.Account.Log.writeLog($"I've set {Enum.GetName(this.Fortress.BuildingPriority.Last().GetType(), this.Fortress.BuildingPriority.Last())} to priority list because it's needed for next building.", LogWeight.Info, LogSource.Fortress);
            }
            else
            {
                this.Fortress.Account.Log.writeLog(string.Format(TorleLix.Properties.Resources.FortressBuildingUpgrade, GetBuildingName(this.BuildingType)), LogWeight.Info, LogSource.Fortress);
                return true;
            }
            return false;
        }

        public virtual void abortBuild()
        {
            // Sends the stop command for this building type without checking the response.
            this.Fortress.Account.Send(new FortressBuildStopCommand(this.BuildingType));
        }

        public virtual void finishBuild(Boolean payMush = false)
        {
            // With payMush, the fortress's current skip cost for this building is passed with the
            // finish command; otherwise 0 is passed.
            this.Fortress.Account.Send(new FortressBuildFinishCommand(this.BuildingType, payMush ? this.Fortress.getCurrentSkipCost(this.BuildingType) : 0));
            this.Fortress.Account.Log.writeLog(string.Format(TorleLix.Properties.Resources.FortressBuildingUpgradeFinished, GetBuildingName(this.BuildingType)), LogWeight.Info, LogSource.Fortress);
            // Once finished, the building is dropped from BuildingPriority; Remove is only reached
            // when the list contains it.
            if (this.Fortress.BuildingPriority.Contains(this.BuildingType))
                this.Fortress.BuildingPriority.Remove(this.BuildingType);
        }
    }
}
