/*
 * Base of every object the remote service serves. Its [DataMember] properties are what a GET
 * answers and what a request path walks through; the verb handlers below are what the service
 * calls for GET, POST and DELETE. The name given by each subclass names the resource in OPTIONS
 * answers.
 */
using System.Collections.Specialized;
using System.Text.Json;

namespace TorleLix.Remote;

public abstract class RemoteBaseClass
{
    private static readonly JsonSerializerOptions _jsonOptions = new() { PropertyNameCaseInsensitive = true };

    internal string ClassName { get; }

    protected RemoteBaseClass(string name) => ClassName = name;

    internal object HttpGet(NameValueCollection query) => HttpGetInternal(query);

    internal object HttpPost(string json, string? propertyName, string? propertyIndex) => HttpPostInternal(json, propertyName, propertyIndex);

    internal bool HttpDelete(string propertyName, string? propertyIndex) => HttpDeleteInternal(propertyName, propertyIndex);

    /// <summary>
    /// The object a GET answers with: by default this object itself, written through its
    /// [DataMember] properties. The query holds the request's ?name=value pairs.
    /// </summary>
    protected virtual object HttpGetInternal(NameValueCollection query) => this;

    /// <summary>
    /// Handles a POST of the JSON body to this object (both names null) or to one of its members,
    /// optionally at an index inside it. Returns the object to answer with; a RemoteException
    /// answers as an error.
    /// </summary>
    protected virtual object HttpPostInternal(string json, string propertyName, string propertyIndex)
        => throw new NotSupportedException($"{ClassName} takes no POST");

    /// <summary>
    /// Deletes a member, or the entry at propertyIndex inside it when that is not null. Returns
    /// false when nothing was deleted.
    /// </summary>
    protected virtual bool HttpDeleteInternal(string propertyName, string propertyIndex) => false;

    /// <summary>
    /// Reads a posted body; an empty or null body is refused like malformed JSON.
    /// </summary>
    protected static T Deserialize<T>(string json)
        => JsonSerializer.Deserialize<T>(json, _jsonOptions) ?? throw new JsonException("request body is empty");
}
