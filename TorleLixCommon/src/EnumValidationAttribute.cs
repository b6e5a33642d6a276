/*
 * Validation attribute for settings stored as enum member names: one name, a flags combination
 * ("A, B"), or with multipleValues a list of names joined by ','. Numbers of defined members pass
 * too, as Enum.Parse reads them. The default is the name of the given value, or the given values'
 * names joined by ','.
 */
namespace TorleLix.Common;

[AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
public class EnumValidationAttribute : BaseValidationAttribute
{
    private const char LIST_SEPARATOR = ',';

    private readonly Type _enumType;
    private readonly string _defaultValue;
    private readonly bool _multipleValues;

    public EnumValidationAttribute(Type enumType, int defaultValue, bool multipleValues = false)
    {
        _enumType = enumType;
        // The member name, not the number: getters compare the stored text with names.
        _defaultValue = Enum.ToObject(enumType, defaultValue).ToString()!;
        _multipleValues = multipleValues;
    }

    /// <param name="defaultValues">The default list, in order; not the allowed values.</param>
    public EnumValidationAttribute(Type enumType, int[] defaultValues, bool multipleValues = false)
    {
        _enumType = enumType;
        _defaultValue = string.Join(LIST_SEPARATOR, defaultValues.Select(v => Enum.ToObject(enumType, v).ToString()));
        _multipleValues = multipleValues;
    }

    public override string DefaultValue => _defaultValue;

    public override string ValidationName => "Enum";

    public override Dictionary<string, object> ValidationRestrictions
    {
        get
        {
            return new Dictionary<string, object>
            {
                [VALUE_LIST] = Enum.GetNames(_enumType),
                [MULTIPLE_VALUES] = _multipleValues,
            };
        }
    }

    public override bool Validate(string value)
    {
        if (value == null)
            return false;

        bool isFlags = _enumType.IsDefined(typeof(FlagsAttribute), false);
        if (!_multipleValues && !isFlags)
            return IsMember(value.Trim(), false);

        // An empty list is allowed; a flags value needs at least "None".
        if (value.Trim().Length == 0)
            return _multipleValues && !isFlags;

        return value.Split(LIST_SEPARATOR).All(part => IsMember(part.Trim(), isFlags));
    }

    private bool IsMember(string text, bool isFlags)
    {
        if (text.Length == 0)
            return false;

        if (long.TryParse(text, out var number))
        {
            if (Enum.IsDefined(_enumType, Enum.ToObject(_enumType, number)))
                return true;

            // A flags number passes when it is made only of defined flags.
            if (!isFlags)
                return false;
            long allFlags = Enum.GetValues(_enumType).Cast<object>().Aggregate(0L, (all, v) => all | Convert.ToInt64(v));
            return number >= 0 && (number & ~allFlags) == 0;
        }

        return Enum.GetNames(_enumType).Contains(text, StringComparer.Ordinal);
    }
}
