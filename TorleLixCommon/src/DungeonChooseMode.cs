/*
 * The order in which an account's open dungeons are fought.
 */
namespace TorleLix.Common;

public enum DungeonChooseMode
{
    FastestFirst
}
