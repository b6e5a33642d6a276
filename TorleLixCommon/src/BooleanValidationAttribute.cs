/*
 * Validation attribute for settings stored as "0" or "1".
 */
namespace TorleLix.Common;

public class BooleanValidationAttribute(bool defaultValue) : BaseValidationAttribute
    {
        private readonly bool _defaultValue = defaultValue;

        public BooleanValidationAttribute() : this(false)
        {
        }

        public override string DefaultValue => _defaultValue ? "1" : "0";

        public override string ValidationName => "Boolean";

        public override Dictionary<string, object> ValidationRestrictions
        {
            get
            {
                // A new dictionary is built on every read, so callers cannot change the list of
                // allowed values.
                var dictionary = new Dictionary<string, object>();
                dictionary.Add(VALUE_LIST, new[] { "0", "1" });
                return dictionary;
            }
        }

        public override bool Validate(string value)
        {
            // Only the exact strings "0" and "1" pass, so "true", " 1" and null are rejected.
            return value != null && (value == "0" || value == "1");
        }
    }
