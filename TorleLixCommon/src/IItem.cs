/*
 * What the item evaluator and the fight simulator need of an item: whether it has a gem socket,
 * a short text of its values, and a way to put a gem in.
 */
namespace TorleLix.Common;

public interface IItem
{
    bool HasSocket { get; }

    string ToShortString();

    void changeGem(Gem gem);
}
