/*
 * The mounts a character can lease, valued with the server's mount numbers (0 is no mount). The
 * numbers run on without a gap from the slowest to the fastest, so that one lower is the next
 * cheaper mount.
 */
namespace TorleLix.Common;

public enum Mount
{
    Cow = 1,
    Horse = 2,
    Tiger = 3,
    Dragon = 4
}
