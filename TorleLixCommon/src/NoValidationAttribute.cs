/*
 * Marks a setting that accepts any value: Validate always returns true, and DefaultValue invokes a
 * named static method, resolved by reflection when the attribute is built, and returns its result
 * as text.
 */
using System.Reflection;
using System.Text.Json.Serialization;

namespace TorleLix.Common;

public class NoValidationAttribute : BaseValidationAttribute
{
    private readonly MethodInfo defaultCalculator;

    public override string DefaultValue => defaultCalculator.Invoke(null, Array.Empty<object>())!.ToString()!;
    public override string ValidationName => "NONE";

    public NoValidationAttribute(string typename, string functionName)
    {
        var t = Type.GetType(typename);
        defaultCalculator = t!.GetMethod(functionName)!;
    }

    public override bool Validate(string value)
    {
        return true;
    }
}
