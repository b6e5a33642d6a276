/*
 * Where each dungeon stands in the server's data: its world and its game id, the 1-based position
 * of its progress in that world's dungeon list and the id the entry commands send. Light and shadow
 * versions of one dungeon share the game id; the Twister holds the Tower's place in the shadow
 * world, but it is fought with the light command, under an id of its own. Tower, portal and pet
 * habitats are in no world list.
 */
namespace TorleLix.Common;

public static class DungeonTypeInformationProvider
{
    // Past the ids of the light list (1 to 20).
    private const int TwisterEntryId = 21;

    private static readonly Dictionary<DungeonType, (DungeonSideType Side, int GameId)> Dungeons = new()
    {
        [DungeonType.Pyramids_of_Madness] = (DungeonSideType.Light, 9),
        [DungeonType.Osteros] = (DungeonSideType.Light, 14),
        [DungeonType.Continuous_Loop_of_Idols] = (DungeonSideType.Light, 15),
        [DungeonType.Time_Honored_School_of_Magic] = (DungeonSideType.Light, 16),
        [DungeonType.Hemorridor] = (DungeonSideType.Light, 17),
        [DungeonType.Nordic] = (DungeonSideType.Light, 18),
        [DungeonType.Mount_Olympus] = (DungeonSideType.Light, 19),
        [DungeonType.Tavern_of_the_Dark_Doppelgangers] = (DungeonSideType.Light, 20),
        [DungeonType.Shadow_Osteros] = (DungeonSideType.Shadow, 14),
        [DungeonType.Twister] = (DungeonSideType.Shadow, 15),
        [DungeonType.Shadow_Time_Honored_School_of_Magic] = (DungeonSideType.Shadow, 16),
        [DungeonType.Shadow_Hemorridor] = (DungeonSideType.Shadow, 17),
        [DungeonType.Shadow_Nordic] = (DungeonSideType.Shadow, 18),
        [DungeonType.Shadow_Mount_Olympus] = (DungeonSideType.Shadow, 19),
        [DungeonType.Shadow_Tavern_of_the_Dark_Doppelgangers] = (DungeonSideType.Shadow, 20),
    };

    public static DungeonSideType GetSideTypeFromDungeonType(DungeonType type) =>
        Dungeons.TryGetValue(type, out var info) ? info.Side : DungeonSideType.None;

    /// <summary>
    /// Unknown ids, and dungeons of another world, give DungeonType.None.
    /// </summary>
    public static DungeonType GetDungeonTypeFromGameId(int gameId, DungeonSideType side) =>
        Dungeons.FirstOrDefault(d => d.Value.Side == side && d.Value.GameId == gameId).Key;

    /// <summary>
    /// The id the entry commands send; 0 for dungeons in no world list.
    /// </summary>
    public static int GetGameIdFromDungeonType(DungeonType type) =>
        type == DungeonType.Twister ? TwisterEntryId : Dungeons.TryGetValue(type, out var info) ? info.GameId : 0;
}
