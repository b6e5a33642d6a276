/*
 * Resources gathered in the underworld. Flags, so that an account can gather several; stored as
 * names joined by ','.
 */
namespace TorleLix.Common;

[Flags]
public enum UnderworldItemType
{
    None = 0,
    Gold = 1
}
