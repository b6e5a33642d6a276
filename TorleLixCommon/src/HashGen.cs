/*
 * Stable 64-bit string hashes (FNV-1a over the UTF-16 code units). Unlike string.GetHashCode the
 * result is the same in every process run, and 64 bits keep collisions rare in the simulator
 * cache.
 */
namespace TorleLix.Common;

public static class HashGen
{
    private const ulong OffsetBasis = 14695981039346656037;
    private const ulong Prime = 1099511628211;

    public static long GetHashCodeInt64(string text)
    {
        var hash = OffsetBasis;
        foreach (var c in text)
        {
            hash ^= (byte)c;
            hash *= Prime;
            hash ^= (byte)(c >> 8);
            hash *= Prime;
        }
        return unchecked((long)hash);
    }
}
