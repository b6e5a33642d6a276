/*
 * How a running quest or expedition is skipped: free of charge (during the skip-adventure sub
 * event), with an hourglass, or with a mushroom.
 */
namespace TorleLix.Common;

public enum SkipType
{
    None,
    Glass,
    Mushroom
}
