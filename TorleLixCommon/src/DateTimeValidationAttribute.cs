/*
 * Accepts setting text only if DateTime.TryParse reads it under the current culture, and defaults
 * to today's date as text.
 */
namespace TorleLix.Common;

using System;

public class DateTimeValidationAttribute : BaseValidationAttribute
{
    public override string DefaultValue => DateTime.Today.ToString();
    public override string ValidationName => "DateTime";

    public override bool Validate(string value)
    {
        return DateTime.TryParse(value, out _);
    }
}
