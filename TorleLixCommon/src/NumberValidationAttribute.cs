/*
 * Validation attribute for settings stored as numbers, or as a list of numbers joined by a
 * separator. A value passes when it reads as a number in the invariant culture, lies between the
 * bounds and has no more decimals than the precision allows. The default is the given number (0
 * unless passed) or the given list.
 */
using System.Globalization;

namespace TorleLix.Common;

[AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
public class NumberValidationAttribute : BaseValidationAttribute
{
    private readonly long _min;
    private readonly long _max;
    private readonly int _precision;
    private readonly string _defaultValue;
    private readonly bool _multipleValues;
    private readonly char _separator;

    public NumberValidationAttribute(long min, long max, int precision = 0, long defaultValue = 0)
    {
        _min = min;
        _max = max;
        _precision = precision;
        // Plain integer text, so that int.Parse and Convert.ToInt64 read the default too.
        _defaultValue = defaultValue.ToString(CultureInfo.InvariantCulture);
        _multipleValues = false;
        _separator = ',';
    }

    public NumberValidationAttribute(long min, long max, int precision, int[] defaultValues, bool multipleValues, char separator)
    {
        _min = min;
        _max = max;
        _precision = precision;
        _defaultValue = string.Join(separator, defaultValues.Select(v => v.ToString(CultureInfo.InvariantCulture)));
        _multipleValues = multipleValues;
        _separator = separator;
    }

    public override string DefaultValue => _defaultValue;

    public override string ValidationName => "Number";

    public override Dictionary<string, object> ValidationRestrictions
    {
        get
        {
            var restrictions = new Dictionary<string, object>
            {
                [MIN_VALUE] = _min,
                [MAX_VALUE] = _max,
                [MAX_PRECISION] = _precision,
            };
            if (_multipleValues)
            {
                restrictions[MULTIPLE_VALUES] = true;
                restrictions[SEPARATOR] = _separator.ToString();
            }
            return restrictions;
        }
    }

    public override bool Validate(string value)
    {
        if (value == null)
            return false;

        // A list may be empty; its empty entries are skipped as the list getters skip them.
        if (_multipleValues)
            return value.Split(_separator, StringSplitOptions.RemoveEmptyEntries).All(part => IsValidNumber(part.Trim()));

        return IsValidNumber(value);
    }

    private bool IsValidNumber(string text)
    {
        if (!decimal.TryParse(text, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var number))
            return false;

        // Trailing zeros don't count as decimals: "12.50" passes a precision of 1.
        return number >= _min && number <= _max && decimal.Round(number, _precision) == number;
    }
}
