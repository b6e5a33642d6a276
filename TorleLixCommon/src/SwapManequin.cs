/*
 * Builds one fixed server command with no arguments that swaps the player dummy; the second base
 * argument is always empty.
 */
namespace TorleLix.Common;

public sealed record SwapManequin : Command
{
    public SwapManequin() : base("PlayerDummySwap:301/1", "")
    {
    }
}
