/*
 * Marks a setting whose value identifies or authenticates the user (names, passwords, session and
 * crypto data). Such values are hidden when settings are anonymized for logs and error reports and
 * may be closed to the remote interface.
 */
namespace TorleLix.Common;

[AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
public class SensitiveUserDataAttribute : Attribute
{
}
