/*
 * The ten buildings of the idle game, numbered 1 to 10 as the custom build order stores them, and
 * RunesCount, which is no building.
 */
namespace TorleLix.Common;

public enum IdleGameBuildingType
{
    Seat = 1,
    PopcornStand,
    ParkingLot,
    Trap,
    Drinks,
    DeadlyTrap,
    VipSeat,
    Snacks,
    StrayDogs,
    Toilet,
    RunesCount
}
