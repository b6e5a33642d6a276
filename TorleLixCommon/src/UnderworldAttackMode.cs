/*
 * Whether and how an account attacks other underworlds; None turns attacks off.
 */
namespace TorleLix.Common;

public enum UnderworldAttackMode
{
    None
}
