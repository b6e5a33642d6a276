/*
 * Validation attribute for settings stored as a TimeSpan in its constant format ("hh:mm:ss"). A
 * value passes when TimeSpan.TryParse reads it and its length in milliseconds lies between the
 * bounds. The default is given in milliseconds and written in the same format.
 */
namespace TorleLix.Common;

[AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
public class TimeSpanValidationAttribute : BaseValidationAttribute
{
    private readonly int _minMilliseconds;
    private readonly int _maxMilliseconds;
    private readonly int _defaultMilliseconds;

    public TimeSpanValidationAttribute(int minMilliseconds, int maxMilliseconds, int defaultMilliseconds)
    {
        _minMilliseconds = minMilliseconds;
        _maxMilliseconds = maxMilliseconds;
        _defaultMilliseconds = defaultMilliseconds;
    }

    public override string DefaultValue => TimeSpan.FromMilliseconds(_defaultMilliseconds).ToString();

    public override string ValidationName => "TimeSpan";

    public override Dictionary<string, object> ValidationRestrictions
    {
        get
        {
            return new Dictionary<string, object>
            {
                [MIN_VALUE] = _minMilliseconds,
                [MAX_VALUE] = _maxMilliseconds,
            };
        }
    }

    public override bool Validate(string value)
    {
        if (!TimeSpan.TryParse(value, out var span))
            return false;

        return span.TotalMilliseconds >= _minMilliseconds && span.TotalMilliseconds <= _maxMilliseconds;
    }
}
