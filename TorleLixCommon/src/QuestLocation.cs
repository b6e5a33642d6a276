/*
 * Places a tavern quest can lead to; None is no known place.
 */
namespace TorleLix.Common;

public enum QuestLocation
{
    None,
    Magmaron,
    SkullIsland,
    EvernightForest,
    Northrunt,
    RottenLands,
    TuskMountain,
    SplitCanyon,
    FloodedCaldwell,
    MoldyForest,
    BlackWaterSwamp,
    Erogenion,
    SprawlingJungle,
    ShadowrockMountain,
    BustedLands,
    Nevermoor,
    StumbleSteppe,
    SunburnDesert,
    PlainsOfOzKorr,
    Gnarogrim,
    BlackForest,
    Maerwynn
}
