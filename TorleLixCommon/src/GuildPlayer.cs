/*
 * A character seen as a guild member. Only its sign-up state for the next guild fights is used:
 * AttackState tells whether the character has joined the attack, the defense, both or neither.
 */
namespace TorleLix.Common;

public class GuildPlayer
{
    /// <summary>
    /// The numbers are the server's: 0 nothing, 1 attack, 2 defense, 3 both (attack and defense
    /// flags combined).
    /// </summary>
    public enum AttackState
    {
        None = 0,
        Fight = 1,
        Defense = 2,
        Both = 3
    }
}
