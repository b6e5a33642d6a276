/*
 * Validation attribute for settings whose text must match a regular expression.
 */
using System.Text.RegularExpressions;

namespace TorleLix.Common;

[AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
public class RegExValidationAttribute : BaseValidationAttribute
{
    private readonly string _pattern;
    private readonly string _defaultValue;

    public RegExValidationAttribute(string pattern, string defaultValue)
    {
        _pattern = pattern;
        _defaultValue = defaultValue;
    }

    public override string DefaultValue => _defaultValue;

    public override string ValidationName => "RegEx";

    /// <summary>
    /// Each read builds a new dictionary that holds only the pattern, under the Format key.
    /// </summary>
    public override Dictionary<string, object> ValidationRestrictions
    {
        get
        {
            return new Dictionary<string, object>
            {
                [Format] = _pattern,
            };
        }
    }

    /// <summary>
    /// A null value fails. Regex.IsMatch looks for a match anywhere in the text, so a pattern like
    /// "\d+" also accepts "a1" unless it is anchored with ^ and $.
    /// </summary>
    public override bool Validate(string value)
    {
        return value != null && Regex.IsMatch(value, _pattern);
    }
}
