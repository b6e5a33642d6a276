/*
 * Stand-in for the AdaptiveExpressions package, which is not served here: a least recently used
 * cache with the members Battle.cs calls. Past its capacity, Set evicts the entry that was read or
 * written longest ago. Not thread-safe; Battle locks every access.
 */
namespace AdaptiveExpressions;

public sealed class LRUCache<TKey, TValue>
    where TKey : notnull
{
    private readonly int capacity;
    private readonly Dictionary<TKey, LinkedListNode<KeyValuePair<TKey, TValue>>> map = new();
    private readonly LinkedList<KeyValuePair<TKey, TValue>> order = new();

    public LRUCache(int capacity)
    {
        this.capacity = capacity;
    }

    public bool TryGet(TKey key, out TValue value)
    {
        if (map.TryGetValue(key, out var node))
        {
            order.Remove(node);
            order.AddFirst(node);
            value = node.Value.Value;
            return true;
        }

        value = default!;
        return false;
    }

    public void Set(TKey key, TValue value)
    {
        if (map.TryGetValue(key, out var node))
        {
            order.Remove(node);
        }
        else if (map.Count >= capacity && order.Last is { } oldest)
        {
            order.RemoveLast();
            map.Remove(oldest.Value.Key);
        }

        map[key] = order.AddFirst(new KeyValuePair<TKey, TValue>(key, value));
    }
}
