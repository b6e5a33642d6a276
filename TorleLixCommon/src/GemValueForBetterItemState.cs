/*
 * Where the gem value used in the better-item check comes from: computed from the account's gems
 * (Automatic) or the stored number (Manual).
 */
namespace TorleLix.Common;

public enum GemValueForBetterItemState
{
    Automatic,
    Manual
}
