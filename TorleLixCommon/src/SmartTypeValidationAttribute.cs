/*
 * Validation attribute for the smart tavern priority: two different tavern modes joined by ',',
 * the first tried and the second as fallback, each written as member name or number. Only the
 * modes that pick a quest themselves (Gold, XP, Time) are allowed.
 */
namespace TorleLix.Common;

[AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
public class SmartTypeValidationAttribute : BaseValidationAttribute
{
    private const char SEPARATOR_CHAR = ',';

    private static readonly TavernMode[] AllowedModes = [TavernMode.Gold, TavernMode.XP, TavernMode.Time];

    public override string DefaultValue => $"{TavernMode.XP}{SEPARATOR_CHAR}{TavernMode.Gold}";

    public override string ValidationName => "SmartType";

    public override Dictionary<string, object> ValidationRestrictions
    {
        get
        {
            return new Dictionary<string, object>
            {
                [VALUE_LIST] = AllowedModes.Select(m => m.ToString()).ToArray(),
                [SEPARATOR] = SEPARATOR_CHAR.ToString(),
            };
        }
    }

    public override bool Validate(string value)
    {
        var parts = value?.Split(SEPARATOR_CHAR);
        if (parts is not { Length: 2 })
            return false;

        // Read the way the SmartType getter reads them: names in any casing or numbers.
        if (!Enum.TryParse<TavernMode>(parts[0], true, out var first) || !Enum.TryParse<TavernMode>(parts[1], true, out var alternate))
            return false;

        return AllowedModes.Contains(first) && AllowedModes.Contains(alternate) && first != alternate;
    }
}
