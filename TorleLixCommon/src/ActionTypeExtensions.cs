/*
 * Maps an action type to its localized text; any value other than quest, work or expedition gets
 * the none text.
 */
namespace TorleLix.Common;

public static class ActionTypeExtensions
{
    /// <summary>
    /// An instance ToString always wins over an extension method, so this is reached only through
    /// an explicit call on ActionTypeExtensions.
    /// </summary>
    public static string ToString(this ActionType value)
    {
        return value switch
        {
            ActionType.Quest => Properties.Resources.ActionTypeQuest,
            ActionType.Work => Properties.Resources.ActionTypeWork,
            ActionType.Expedition => Properties.Resources.ActionTypeExpedition,
            _ => Properties.Resources.ActionTypeNone
        };
    }
}
