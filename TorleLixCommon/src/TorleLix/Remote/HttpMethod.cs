/*
 * The HTTP verbs the remote service answers, as flags so that a resource can list the ones it
 * accepts in one RemoteAccess attribute. The names are the verb tokens of the request line.
 */
namespace TorleLix.Remote;

[Flags]
public enum HttpMethod
{
    OPTIONS = 1,
    GET = 2,
    POST = 4,
    DELETE = 8,
}
