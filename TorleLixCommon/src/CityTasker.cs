/*
 * Tavern checks shared by the city taskers: whether beer can be bought, whether any quest fits the
 * remaining ALU, and whether tavern work is allowed now or is finished.
 */
namespace TorleLix.Common;

public abstract class CityTasker(Account a) : Tasker(a)
{
    public Tavern Tavern => this.RefAccount.Tavern;

    public bool CanBuyBeer() {
        if(this.Tavern.MaxBeer <= this.Tavern.UsedBeer) {
            return false;
        }
        // Above MinMushrooms any beer is allowed. Otherwise beer is allowed only with a
        // ThirstyWanderer belt, no beer used yet and at least one mushroom.
        if(this.Settings.MinMushrooms < this.RefAccount.Mushrooms) {
            return true;
        }
        var beltItem = this.RefAccount.getItem(ItemType.Belt);
        return beltItem != null && beltItem.Enchantment == Enchantment.ThirstyWanderer && this.Tavern.UsedBeer == 0 && this.RefAccount.Mushrooms > 0;
    }

    /// <summary>
    /// Duration is divided by 60 to compare it with CurrentALU. First throws when there are no
    /// quests.
    /// </summary>
    public double ShortestQuestDuration() => this.Tavern.Quests.OrderBy(qu => qu.Duration).First().Duration / 60d;

    public bool CanStartQuest() => this.Tavern.CurrentALU >= this.ShortestQuestDuration();
    public bool IsTavernFinished() {
        if(!this.CanBuyBeer()) {
            if(this.Tavern.Expeditions?.Active == null) {
                if(!this.CanStartQuest()) {
                    return true;
                }
            }
        }
        return false;
    }

    public bool IsTavernPossible() {
        if(!this.Settings.Tavern) {
            return false;
        }

        // Tavern work is never possible at or before TavernQuestStart on the current day's clock.
        if(DateTime.Now.TimeOfDay <= this.Settings.TavernQuestStart) {
            return false;
        }

        if(this.RefAccount.BusyUntil < DateTime.Now) {
            return true;
        }

        return this.RefAccount.CurrentAction == ActionType.None;
    }
}
