/*
 * Compares two dictionaries by content and feeds one into a HashCode in key order, so a type
 * holding a dictionary can keep Equals and GetHashCode consistent with each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorleLix.Common;

public static class DictionaryUtils {
    #region Methods

    /// <summary>
    /// Deep equals: key and values are equal. Entries do not have to be in same order.
    /// </summary>
    /// <param name="a">The first dictionary to compare.</param>
    /// <param name="b">The second dictionary to compare. Must be a non-null instance for value comparison to succeed.</param>
    /// <returns>true if both dictionaries contain the same key-value pairs; otherwise, false.</returns>
    public static bool DictionaryEquals<TKey, TVal>(this Dictionary<TKey, TVal> a, Dictionary<TKey, TVal> b) {
        if (ReferenceEquals(a, b)) return true;

        // After the reference check, a single null means unequal. Equal counts plus every key of a
        // being found in b with an equal value prove the two hold the same pairs, because keys are
        // unique.
        if (a == null || b == null || a.Count != b.Count) return false;

        foreach (KeyValuePair<TKey, TVal> kvp in a) {
            // The key lookup uses b's own key comparer, and values are compared with the default
            // comparer for TVal.
            if (!b.TryGetValue(kvp.Key, out TVal val) || !EqualityComparer<TVal>.Default.Equals(val, kvp.Value))
                return false;
        }

        return true;
    }

    /// <summary>
    /// Adds the key-value pairs of a dictionary to a provided HashCode instance as the GetHashCode method requires it.
    /// </summary>
    /// <remarks>The method sorts the dictionary entries by key before updating the hash, ensuring a
    /// consistent hash code for logically equivalent dictionaries.</remarks>
    /// <param name="dict">The dictionary whose key-value pairs are to be added to the hash code. If null, no entries are added.</param>
    /// <param name="hash">A reference to the HashCode instance that will be updated with the dictionary's entries. Must not be null.</param>
    public static void AddDictionaryToHash<TKey, TVal>(this Dictionary<TKey, TVal> dict, ref HashCode hash) {
        if (dict == null) return;

        // Sorting by key makes the hash independent of insertion order. The keys must be orderable
        // by the default comparer for TKey.
        foreach (KeyValuePair<TKey, TVal> kvp in dict.OrderBy(kv => kv.Key)) {
            // The key and then its value are added per entry, so {a:1, b:2} always adds a, 1, b,
            // 2.
            hash.Add(kvp.Key);
            hash.Add(kvp.Value);
        }
    }

    #endregion
}
