/*
 * Names the HTTP verbs a remote resource class accepts. A class without it is governed by the
 * nearest object above it on the request path that has one; any other verb is answered 405.
 */
namespace TorleLix.Remote;

[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
public class RemoteAccessAttribute(HttpMethod methods) : Attribute
{
    public HttpMethod Methods { get; } = methods;
}
