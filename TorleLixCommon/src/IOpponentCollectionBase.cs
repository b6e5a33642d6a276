/*
 * Marks a collection of opponents the bot fights one after another (the monsters of a dungeon).
 */
namespace TorleLix.Common;

public interface IOpponentCollectionBase
{
}
