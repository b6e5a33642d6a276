/*
 * Validation attribute for settings stored as text of a given type, or as a list of such texts
 * joined by a separator: any text for string, a number for Int32 and the other convertible types,
 * a version number for Version.
 */
using System.Globalization;

namespace TorleLix.Common;

[AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
public class TypeValidationAttribute : BaseValidationAttribute
{
    private readonly Type _type;
    private readonly string _defaultValue;
    private readonly bool _multipleValues;
    private readonly char _separator;

    public TypeValidationAttribute(Type type, string defaultValue = "", bool multipleValues = false, char separator = ',')
    {
        _type = type;
        _defaultValue = defaultValue;
        _multipleValues = multipleValues;
        _separator = separator;
    }

    public override string DefaultValue => _defaultValue;

    public override string ValidationName => "Type";

    public override Dictionary<string, object> ValidationRestrictions
    {
        get
        {
            var restrictions = new Dictionary<string, object>
            {
                [Format] = _type.Name,
                [MULTIPLE_VALUES] = _multipleValues,
            };
            if (_multipleValues)
                restrictions[SEPARATOR] = _separator.ToString();
            return restrictions;
        }
    }

    public override bool Validate(string value)
    {
        if (value == null)
            return false;

        if (_multipleValues)
            return value.Split(_separator).All(IsOfType);

        return IsOfType(value);
    }

    private bool IsOfType(string text)
    {
        if (_type == typeof(string))
            return true;

        if (_type == typeof(System.Version))
            return System.Version.TryParse(text, out _);

        try
        {
            Convert.ChangeType(text, _type, CultureInfo.InvariantCulture);
            return true;
        }
        catch (Exception e) when (e is FormatException or InvalidCastException or OverflowException)
        {
            return false;
        }
    }
}
