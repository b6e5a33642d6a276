/*
 * Marks a property of a remote resource as readable through the remote service: it can be named
 * in a request path and is written into the JSON answer of its object. With embed false a member
 * whose value is itself a resource object (RemoteBaseClass) is left out of its owner's answer and
 * read through its own path instead (OPTIONS lists it); plain values and collections are always
 * written.
 */
namespace TorleLix.Remote;

[AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
public class DataMemberAttribute(bool embed = true) : Attribute
{
    public bool Embed { get; } = embed;
}
