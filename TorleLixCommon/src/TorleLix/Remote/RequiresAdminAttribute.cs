/*
 * Marks a remote resource class, member or operation as reserved for the admin login. A request
 * by any other login that walks through it is answered 403, and answers for other logins leave it
 * out.
 */
namespace TorleLix.Remote;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
public class RequiresAdminAttribute : Attribute
{
}
