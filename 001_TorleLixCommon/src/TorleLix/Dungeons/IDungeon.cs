/*
 * Marks a dungeon of the account (Dungeon implements it); nothing is read through it.
 */
namespace TorleLix.Dungeons;

public interface IDungeon
{
}
