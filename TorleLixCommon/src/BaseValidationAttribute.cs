/*
 * Contract for attributes that describe and check a setting's string value, and the keys used in
 * its restriction dictionary.
 */
namespace TorleLix.Common;

public abstract class BaseValidationAttribute : Attribute
{
    public const string MIN_VALUE = "min";
    public const string MAX_VALUE = "max";
    public const string MAX_PRECISION = "precision";
    public const string VALUE_LIST = "valueList";
    public const string MULTIPLE_VALUES = "multipleValues";
    public const string Format = "format";
    public const string SEPARATOR = "separator";

    public abstract string DefaultValue { get; }
    /// <summary>
    /// Defaults to an empty dictionary created once per attribute instance; subclasses override it
    /// to publish limits under the keys above.
    /// </summary>
    public virtual Dictionary<string, object> ValidationRestrictions { get; } = [];
    public abstract string ValidationName { get; }

    public abstract bool Validate(string value);
}
