/*
 * Runs the gem mine's search: it checks whether a search can start, then starts, stops and
 * finishes it. On finishing it locates the found item in the bag, logs it, and records gem values
 * per mine level through ISqliteDao.
 */
using TorleLix.Properties;
using TorleLix.Utilities;
using System;
using System.Collections.Generic;

namespace TorleLix.Common
{
    public class FortressBuildingGemMine : FortressBuilding
    {
        public FortressBuildingGemMine(Fortress fort) : base(FortressBuildingType.GemMine, fort)
        { }

        public Dictionary<CostType, Int32> SearchCosts { get; set; }

        public Boolean isSearchPossible(Boolean manually = false)
        {
            // No search is possible while the search costs are unknown, or while the gem mine
            // itself is being expanded below level 25.
            if (this.SearchCosts == null) return false;
            if (this.Fortress.ExpandBuilding == FortressBuildingType.GemMine && this.Fortress.Buildings[FortressBuildingType.GemMine].Level < 25)
                return false;

            // Gold is compared against silver divided by 100 using integer division; manually uses
            // Account.Gold, otherwise Account.EffectiveGold.
            return this.SearchCosts[CostType.Silver] / 100 <= (manually ? this.Fortress.Account.Gold : this.Fortress.Account.EffectiveGold) &&
                   this.SearchCosts[CostType.Stone] <= this.Fortress.Resources[FortressItemType.Stone].Saved &&
                   this.SearchCosts[CostType.Wood] <= this.Fortress.Resources[FortressItemType.Wood].Saved;
        }

        public void Search()
        {
            // Starts only after the previous search's finish time has passed; otherwise nothing is
            // sent.
            if (this.Fortress.GemSearchFinish < DateTime.Now)
            {
                this.Fortress.Account.Send(new FortressGemStoneStartCommand());
                this.Fortress.Account.Log.writeLog(TorleLix.Properties.Resources.FortressGemSearchBegan, LogWeight.Info, LogSource.Fortress);
            }
        }

        public void abortSearch()
        {
            this.Fortress.Account.Send(new FortressGemStoneStopCommand());
        }

        public void finishSearch(Boolean payMush = false)
        {
            // A full bag is sold once; if it is still full, the search is left unfinished and a
            // warning is logged.
            if (this.Fortress.Account.Bag.IsFull)
                this.Fortress.Account.Bag.Sell();

            if (this.Fortress.Account.Bag.IsFull)
            {
                this.Fortress.Account.Log.writeLog(TorleLix.Properties.Resources.inventarVollEdelsteine, LogWeight.Warn, LogSource.Fortress);
                return;
            }
            Int32? result = this.Fortress.Account.Send(new FortressGemStoneFinishCommand(payMush ? this.Fortress.getCurrentSkipCost(this.BuildingType) : 0))?.gemMineResult;
            if (!result.HasValue) return;

            // The server result is one-based, so subtracting 1 gives the bag slot, e.g. 3 becomes
            // slot 2. Results below 1 are not bag items: 0 gives slot -1, logged as unknown, and -1
            // gives slot -2, logged as a dungeon key.
            Int32 slot = result.Value - 1;

            if (slot < 0)
            {
                String name = slot == -2 ? TorleLix.Properties.Resources.Dungeonkey : "Unknown";
                this.Fortress.Account.Log.writeLog(String.Format(TorleLix.Properties.Resources.FortressGemMineFoundItem, name, "--"), LogWeight.Info, LogSource.Fortress);
                return;
            }

            var item = this.Fortress.Account.Bag[new BagPosition(slot)];
            if (item == null) return;

            if (item is Gem gem)
            {
                var value = gem.Value;
                // Gems of type All have their value scaled by 100/60 before recording, e.g. 90
                // becomes 150.
                if (gem.GemType == GemType.All)
                    value = (Int32)((Double)value / 60 * 100);

                ISqliteDao.Instance.UpdateAverageGemLevel(this.Fortress.Account.Server.Url,
                                                          this.Fortress.Account,
                                                          value,
                                                          this.Fortress.Buildings[FortressBuildingType.GemMine].Level);
            }
            this.Fortress.Account.Log.writeLog(String.Format(TorleLix.Properties.Resources.FortressGemMineFoundItem, item.GetType().Name, (slot + 1).ToString()), LogWeight.Info, LogSource.Fortress);
        }
    }
}
