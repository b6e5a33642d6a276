/*
 * Describes a remote member, operation or verb handler for the OPTIONS answer of the remote
 * service.
 */
namespace TorleLix.Remote;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
public class CommentAttribute(string text) : Attribute
{
    public string Text { get; } = text;
}
