/*
 * Compares arrays by their contents so they can act as dictionary or set keys. Equals checks
 * length and then each element in order, while GetHashCode XORs the element hashes, so equal
 * arrays always hash alike.
 */
using System.Collections.Generic;
using System.Linq;

namespace TorleLix.Common;
/// <summary>
/// Provides a default equality comparer for arrays of type T that compares arrays element-by-element
/// </summary>
/// <remarks>This comparer treats two arrays as equal if they have the same length and each corresponding element
/// is considered equal according to the default equality comparer for type T. Null arrays are considered equal to other
/// null arrays, but not to non-null arrays.
/// Mostly used for dictionaries with arrays as keys. 
/// </remarks>
/// <typeparam name="T">The element type of the arrays to compare.</typeparam>
public class ArrayComparer<T> : IEqualityComparer<T[]> {
    #region Methods

    /// <summary>
    /// Determines whether two arrays are equal by comparing their elements using the default equality comparer for type T.
    /// </summary>
    /// <param name="x">The first array to compare. Can be null.</param>
    /// <param name="y">The second array to compare. Can be null.</param>
    /// <returns>true if both arrays are null, or if both arrays have the same length and all corresponding elements are equal;
    /// otherwise, false.</returns>
    public bool Equals(T[] x, T[] y) {
        // Once either side is null, x == y compares references, so the result is true only when
        // both are null.
        if (x == null || y == null) {
            return x == y;
        }

        // A length mismatch returns early, and this also keeps y[i] in range in the loop below.
        if (x.Length != y.Length) {
            return false;
        }

        // The default comparer uses IEquatable<T> when T implements it and object.Equals
        // otherwise; it is fetched once, outside the loop.
        EqualityComparer<T> comparer = EqualityComparer<T>.Default;

        for (int i = 0; i < x.Length; i++) {
            if (!comparer.Equals(x[i], y[i])) {
                return false;
            }
        }

        // This is reached only when every index matched; two empty arrays end here as equal.
        return true;
    }

    /// <summary>
    /// Computes a hash code for the specified array by combining the hash codes of its elements using the XOR operator.
    /// </summary>
    /// <remarks>This method is useful for implementing custom equality and hashing logic for collections,
    /// such as in a dictionary or set. The hash code is dependent on the content of the elements in the
    /// array.</remarks>
    /// <param name="obj">The array of values for which to generate a hash code. Cannot be null. Each element in the array may be null.</param>
    /// <returns>An integer representing the combined hash code of all elements in the array.</returns>
    public int GetHashCode(T[] obj) =>
        obj.Aggregate(0, (current, t) => current ^
             (t?.GetHashCode() ??
              0)); // internal XOR operator combines hash codes of all elements in the array

    #endregion
}
