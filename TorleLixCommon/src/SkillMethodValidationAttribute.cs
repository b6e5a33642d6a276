/*
 * Validation attribute for the skill method of an account: empty to spread the attribute points by
 * the stored skill ratio, or the name of one attribute (a Skilltype member) to put every point
 * into that attribute.
 */
namespace TorleLix.Common;

[AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
public class SkillMethodValidationAttribute : BaseValidationAttribute
{
    public override string DefaultValue => string.Empty;

    public override string ValidationName => "SkillMethod";

    public override Dictionary<string, object> ValidationRestrictions
    {
        get
        {
            return new Dictionary<string, object>
            {
                [VALUE_LIST] = new[] { string.Empty }.Concat(Enum.GetNames<Skilltype>()).ToArray(),
            };
        }
    }

    public override bool Validate(string value)
    {
        return value != null && (value.Length == 0 || Enum.GetNames<Skilltype>().Contains(value));
    }
}
