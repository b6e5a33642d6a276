/*
 * Groups one tasker of each kind for a single account, all built from the same account passed to
 * the primary constructor. The fields are readonly and are created in declaration order when the
 * holder is constructed. Every tasker therefore exists for the holder's whole life, and none can
 * be swapped out afterwards.
 */
namespace TorleLix.Common;

public class AccountTaskers(Account a)
{
    public readonly MoneySaverTasker     MoneySaver   = new(a);
    public readonly DungeonTasker        Dungeon      = new(a);
    public readonly HellevatorTasker     Hellevator   = new(a);
    public readonly CityguardTasker      Cityguard    = new(a);
    public readonly BottleTasker         Bottle       = new(a);
    public readonly TavernTasker         Tavern       = new(a);
    public readonly BlacksmithTasker     Blacksmith   = new(a);
    public readonly ItemTasker           Item         = new(a);
    public readonly PetTasker            Pet          = new(a);
    public readonly MountTasker          Mount        = new(a);
    public readonly SingleTimeTasker     SingleTime   = new(a);
    public readonly GuildTasker          Guild        = new(a);
    public readonly IdleGameTasker       IdleGame     = new(a);
    public readonly UnderworldTasker     Underworld   = new(a);
    public readonly FortressTasker       Fortress     = new(a);
    public readonly ArenaTasker          Arena        = new(a);
    public readonly DiceGameTasker       DiceGame     = new(a);
}
