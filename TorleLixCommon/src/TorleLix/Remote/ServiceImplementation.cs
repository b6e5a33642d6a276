/*
 * The remote-control service. It listens over HTTP on the remote address and port of the global
 * settings (port 0 keeps it off), checks HTTP basic logins against the remote user, and answers
 * requests by walking the path from a fresh RemoteRoot through the [DataMember] properties of the
 * resources, into dictionaries by key and lists by position, or to an [OperationContract] method:
 * GET answers the JSON of what the path names, OPTIONS describes it, POST and DELETE go to the
 * resources' handlers. Requests are read in parallel but handled one at a time.
 */
using System.Buffers;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.Net;
using System.Reflection;
using System.ServiceModel;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using TorleLix.Common;
using TorleLix.Remote.Data;

namespace TorleLix.Remote;

/// <summary>
/// Start keeps one listener and one background accept thread, both guarded by _sync; Stop takes
/// them away and closes the listener. Accept hands each request to a pool thread, where Handle
/// authenticates it, reads its body, and dispatches it while holding _dispatch. Dispatch walks the
/// path, chooses the handler for the verb, and turns results into JSON through Serialize and
/// WriteValue. For requests that are not from the admin, admin-only classes, members and operations
/// are refused along the path and left out of answers.
/// </summary>
public static class ServiceImplementation
{
    /// <summary>
    /// Sent in the WWW-Authenticate challenge of every 401 answer.
    /// </summary>
    private const string Realm = "TorleLix";

    /// <summary>
    /// Deeper values are written as null, so that a cycle between resources can't run away.
    /// </summary>
    private const int MaxDepth = 32;

    /// <summary>
    /// Guards _listener and _acceptThread, so that Start and Stop, even from different threads, see
    /// and change them together.
    /// </summary>
    private static readonly Lock _sync = new();
    /// <summary>
    /// Held while a request is authenticated and again while it is dispatched, so only one request
    /// at a time touches the resource tree and RequestInformation.
    /// </summary>
    private static readonly Lock _dispatch = new();
    /// <summary>
    /// Null while the service is stopped; Accept compares it with its own listener to tell a Stop
    /// apart from a failed wait.
    /// </summary>
    private static HttpListener? _listener;
    private static Thread? _acceptThread;

    public static void Start()
    {
        lock (_sync)
        {
            // A second Start while the service already listens changes nothing.
            if (_listener != null)
                return;

            int port = GlobalSettings.Settings.RemotePort;
            if (port == 0)
            {
                Log.GeneralLog.writeLog("remote service is off (port 0)", LogWeight.Debug, LogSource.Core);
                return;
            }

            string prefix = $"http://{HostOf(GlobalSettings.Settings.RemoteAddress)}:{port}/";
            // Logins are checked by this class, so the listener itself lets every request through.
            var listener = new HttpListener { AuthenticationSchemes = AuthenticationSchemes.Anonymous };
            listener.Prefixes.Add(prefix);
            // If this throws, the fields stay null, so the service counts as stopped and a later
            // Start can try again.
            listener.Start();

            _listener = listener;
            // The thread gets this listener directly rather than reading the field, so it keeps
            // working on the listener it was started with after Stop clears the field.
            _acceptThread = new Thread(() => Accept(listener)) { IsBackground = true, Name = "RemoteService" };
            _acceptThread.Start();
            Log.GeneralLog.writeLog($"remote service listens on {prefix}", LogWeight.Info, LogSource.Core);
        }
    }

    /// <summary>
    /// Safe to call again and without a Start. It is also reached from a remote Shutdown, on the
    /// thread of that request, which is why it waits for the accepting thread only briefly and
    /// never for the request itself.
    /// </summary>
    public static void Stop()
    {
        HttpListener? listener;
        Thread? thread;
        lock (_sync)
        {
            // The fields are taken and cleared under the lock, so when Stop is called twice only
            // one call gets the listener and closes it.
            listener = _listener;
            thread = _acceptThread;
            _listener = null;
            _acceptThread = null;
        }

        if (listener == null)
            return;

        // Closing the listener ends the blocking GetContext in Accept, which then returns.
        listener.Close();
        // Stop reached on the thread being stopped must not join itself, since that join could
        // never finish.
        if (thread != null && thread != Thread.CurrentThread)
            thread.Join(TimeSpan.FromSeconds(5));
    }

    private static string HostOf(string address)
    {
        if (IPAddress.TryParse(address, out var ip) && ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
            return $"[{ip}]";
        return address;
    }

    private static void Accept(HttpListener listener)
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                // Blocks until a request arrives or the listener is closed.
                context = listener.GetContext();
            }
            catch (Exception e)
            {
                // Closing the listener ends the wait with an exception; that is the normal end.
                // Stop lets go of the listener before closing it, which IsListening may not show yet.
                if (!listener.IsListening || Volatile.Read(ref _listener) != listener)
                    return;
                // The loop continues after a failed wait while this listener is still the current
                // one.
                Log.GeneralLog.writeLog("remote service could not take a request", LogWeight.Warn, LogSource.Core, e);
                continue;
            }

            // Each request is handled on a pool thread, so the loop goes straight back to waiting;
            // the handlers then take turns on _dispatch.
            ThreadPool.QueueUserWorkItem(_ => Handle(context));
        }
    }

    private static void Handle(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        HttpListenerResponse response = context.Response;
        try
        {
            HttpStatusCode status;
            byte[] answer;

            bool? admin;
            // The login check runs under the dispatch lock like the request itself, so it never
            // runs at the same time as another request's handling.
            lock (_dispatch)
                admin = Authenticate(request);

            if (admin == null)
            {
                // The challenge asks clients for basic credentials, with UTF-8 as the character
                // set for the user name and password.
                response.AddHeader("WWW-Authenticate", $"Basic realm=\"{Realm}\", charset=\"UTF-8\"");
                status = HttpStatusCode.Unauthorized;
                answer = Serialize(new RemoteException(new UnauthorizedAccessException("login required")), request.QueryString, false);
            }
            else
            {
                // The body is read before the lock is taken, so a slow upload does not hold up the
                // requests of others.
                string body = ReadBody(request);
                lock (_dispatch)
                {
                    // RequestInformation shows the login to the resources only for this dispatch;
                    // the finally block resets it, so it does not stay on this pool thread after
                    // the request.
                    RequestInformation.AdminLogin = admin.Value;
                    try
                    {
                        (status, answer) = Dispatch(request, response, body, admin.Value);
                    }
                    catch (Exception e)
                    {
                        var error = new RemoteException(e);
                        // Only failures that map to 500 are logged as errors; refusals such as
                        // 403, 404 or 405 are just answered.
                        if (error.Status == HttpStatusCode.InternalServerError)
                            Log.GeneralLog.writeLog($"remote {request.HttpMethod} {request.Url?.AbsolutePath} failed", LogWeight.Error, LogSource.Core, e);
                        status = error.Status;
                        answer = Serialize(error, request.QueryString, false);
                    }
                    finally
                    {
                        RequestInformation.AdminLogin = false;
                    }
                }
            }

            response.StatusCode = (int)status;
            // An empty answer, as for a void operation with 204, goes out without a body or a
            // content type.
            if (answer.Length > 0)
            {
                response.ContentType = "application/json; charset=utf-8";
                response.ContentLength64 = answer.Length;
                response.OutputStream.Write(answer);
            }
            response.Close();
        }
        catch (Exception e)
        {
            // Mostly a client that went away before its answer was written.
            Log.GeneralLog.writeLog("remote answer could not be sent", LogWeight.Debug, LogSource.Core, e);
            // Abort drops the connection, because the answer could not be completed.
            response.Abort();
        }
    }

    /// <summary>
    /// Returns whether the login is the admin, or null when the request has to be refused with 401.
    /// Without a configured remote user every request is refused. A request without credentials is
    /// refused without counting it as a failed login.
    /// </summary>
    private static bool? Authenticate(HttpListenerRequest request)
    {
        // Without a configured remote user, no login can succeed, so each request gets a 401.
        if (string.IsNullOrEmpty(GlobalSettings.Settings.RemoteUser))
            return null;

        string? header = request.Headers["Authorization"];
        // The scheme name is compared without regard to case, so "basic " is accepted as well.
        if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            return null;

        string credentials;
        try
        {
            // The text after "Basic " is base64 of UTF-8 "user:password"; for example, "dTpw"
            // decodes to "u:p". Base64 that cannot be decoded ends in a 401.
            credentials = Encoding.UTF8.GetString(Convert.FromBase64String(header[6..].Trim()));
        }
        catch (FormatException)
        {
            return null;
        }

        // Splitting at the first colon lets the password contain colons, so "admin:a:b" gives the
        // user "admin" and the password "a:b".
        int colon = credentials.IndexOf(':');
        if (colon < 0)
            return null;

        // A login the validator accepts gives true; any other result gives null and thus a 401.
        // The validator also receives the client's endpoint.
        return MyCustomUserNameValidator.Validate(credentials[..colon], credentials[(colon + 1)..], request.RemoteEndPoint) ? true : null;
    }

    private static string ReadBody(HttpListenerRequest request)
    {
        // A request without a body dispatches with an empty string.
        if (!request.HasEntityBody)
            return string.Empty;
        // The body is decoded with the encoding the request declares.
        using var reader = new StreamReader(request.InputStream, request.ContentEncoding);
        return reader.ReadToEnd();
    }

    private static (HttpStatusCode, byte[]) Dispatch(HttpListenerRequest request, HttpListenerResponse response, string body, bool admin)
    {
        NameValueCollection query = request.QueryString;
        // Empty pieces are dropped and each segment is unescaped, so "/Log//a%20b/" gives ["Log",
        // "a b"] and "/" gives no segments, which addresses the root itself.
        string[] segments = request.Url!.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries)
                                   .Select(Uri.UnescapeDataString)
                                   .ToArray();

        // A new root for each request means the path is resolved against the resources as they are
        // now.
        var root = new RemoteRoot();
        object? current = root;
        // access: the verbs of the deepest object so far whose class names them.
        HttpMethod access = AccessOf(root.GetType()) ?? 0;
        // The resource whose member the path named last, that member and what follows it.
        RemoteBaseClass owner = root;
        // The access that was in force when the last member was named; POST and DELETE on that
        // member's value are checked against it.
        HttpMethod ownerAccess = access;
        string? member = null;
        MemberInfo? memberInfo = null;
        // The dictionary keys and list positions walked below the last member, later joined with
        // "/" into the index passed to the owner's handlers.
        var index = new List<string>();
        MethodInfo? operation = null;
        RemoteBaseClass? operationTarget = null;

        for (int i = 0; i < segments.Length; i++)
        {
            string segment = segments[i];
            if (current is RemoteBaseClass resource)
            {
                // A segment is first tried as a member, then as an operation, and finally through
                // the resource's GET content.
                PropertyInfo? property = FindMember(resource.GetType(), segment);
                if (property != null)
                {
                    // The admin check comes before GetValue, so a getter that only the admin may
                    // reach is never run for another login.
                    RequireAdmin(property, admin);
                    owner = resource;
                    ownerAccess = access;
                    member = property.Name;
                    memberInfo = property;
                    // A newly named member starts a new index, because keys and positions only
                    // apply below the member they follow.
                    index.Clear();
                    current = property.GetValue(resource);
                }
                else if ((operation = FindOperation(resource.GetType(), segment)) != null)
                {
                    // An operation has to be the last segment; anything after it is answered with
                    // 404.
                    if (i != segments.Length - 1)
                        throw new KeyNotFoundException($"{operation.Name} is an operation and has no members");
                    RequireAdmin(operation, admin);
                    operationTarget = resource;
                    break;
                }
                else
                {
                    // A resource whose GET answers something else (the log's entries) is walked
                    // into through that answer.
                    object content = resource.HttpGet(query);
                    // A resource whose GET returns the resource itself has no other content, so
                    // the segment is simply not found.
                    if (ReferenceEquals(content, resource))
                        throw new KeyNotFoundException($"{resource.ClassName} has no member '{segment}'");
                    current = content;
                    // Stepping back one makes the next pass try the same segment against the
                    // content the GET returned.
                    i--;
                    continue;
                }
            }
            else if (current is IDictionary dictionary)
            {
                // Keys are matched by their ToString text, exactly and in a case-sensitive way,
                // and the first matching entry is used.
                DictionaryEntry? found = null;
                foreach (DictionaryEntry entry in dictionary)
                {
                    if (entry.Key.ToString() == segment)
                    {
                        found = entry;
                        break;
                    }
                }
                if (found == null)
                    throw new KeyNotFoundException($"no entry '{segment}'");
                index.Add(segment);
                current = found.Value.Value;
            }
            else if (current is IEnumerable sequence and not string)
            {
                // NumberStyles.None only accepts plain digits, so "-1", "+2" and " 3" are not
                // positions. A position counts from zero, so "2" picks the third item.
                if (!int.TryParse(segment, NumberStyles.None, CultureInfo.InvariantCulture, out int position))
                    throw new KeyNotFoundException($"'{segment}' is no position in a list");
                object? element = null;
                bool exists = false;
                foreach (object? item in sequence)
                {
                    // The position counts down as items pass; the item where it reaches zero is
                    // the element asked for.
                    if (position-- == 0)
                    {
                        element = item;
                        exists = true;
                        break;
                    }
                }
                if (!exists)
                    throw new KeyNotFoundException($"no entry at position {segment}");
                index.Add(segment);
                current = element;
            }
            else
            {
                // Text, numbers and other plain values cannot be walked any further.
                throw new KeyNotFoundException($"'{segment}' not found");
            }

            if (current is RemoteBaseClass reached)
            {
                // A reached resource is checked for the admin requirement of its class. Its own
                // RemoteAccess verbs replace the current ones; a class without the attribute keeps
                // the verbs of the resource above it.
                RequireAdmin(reached.GetType(), admin);
                access = AccessOf(reached.GetType()) ?? access;
            }
        }

        // The verb is matched to the HttpMethod name exactly; an unknown verb, or one in lower
        // case, becomes 0, and Allow refuses it.
        HttpMethod verb = Enum.GetValues<HttpMethod>().FirstOrDefault(m => m.ToString() == request.HttpMethod);
        // For example, walking Members, then key "abc", then position 2 gives the index "abc/2".
        string? propertyIndex = index.Count > 0 ? string.Join("/", index) : null;

        if (operation != null)
        {
            // An operation is limited to OPTIONS, GET and POST from the current access; GET and
            // POST both invoke it.
            HttpMethod allowed = access & (HttpMethod.OPTIONS | HttpMethod.GET | HttpMethod.POST);
            Allow(response, allowed, verb);
            if (verb == HttpMethod.OPTIONS)
                return Answer(HttpStatusCode.OK, DescribeOperation(operation, allowed), query, admin);

            // DoNotWrapExceptions lets the operation's own exception reach RemoteException and set
            // the status, so it is not wrapped in a TargetInvocationException, which would end in
            // a 500.
            object? result = operation.Invoke(operationTarget, BindingFlags.DoNotWrapExceptions, null, null, null);
            if (operation.ReturnType == typeof(void))
                return (HttpStatusCode.NoContent, []);
            return Answer(HttpStatusCode.OK, result, query, admin);
        }

        switch (verb)
        {
            case HttpMethod.OPTIONS:
                Allow(response, access, verb);
                if (current is RemoteBaseClass described)
                    return Answer(HttpStatusCode.OK, DescribeResource(described, access), query, admin);
                return Answer(HttpStatusCode.OK, DescribeValue(member, propertyIndex, memberInfo, current, access), query, admin);

            case HttpMethod.GET:
                Allow(response, access, verb);
                return Answer(HttpStatusCode.OK, current, query, admin);

            case HttpMethod.POST:
            {
                object posted;
                // POST on a resource goes to that resource's own handler. POST on a plain value
                // goes to the owning resource, with the member name and index, and is checked
                // against that owner's access.
                if (current is RemoteBaseClass target)
                {
                    Allow(response, access, verb);
                    posted = target.HttpPost(body, null, null);
                }
                else
                {
                    Allow(response, ownerAccess, verb);
                    posted = owner.HttpPost(body, member, propertyIndex);
                }

                // A handler may refuse by returning a RemoteException, which is then sent with its
                // own status.
                if (posted is RemoteException refused)
                    return Answer(refused.Status, refused, query, admin);
                return Answer(HttpStatusCode.OK, posted, query, admin);
            }

            case HttpMethod.DELETE:
                Allow(response, ownerAccess, verb);
                // DELETE always goes to the owner of a member, so a path that names no member,
                // such as the root, is answered with 400.
                if (member == null)
                    throw new ArgumentException("DELETE needs the path of a member");
                // When the handler reports that nothing was deleted, the answer is 404.
                if (!owner.HttpDelete(member, propertyIndex))
                    throw new KeyNotFoundException($"nothing deleted at {member}{(propertyIndex == null ? "" : "/" + propertyIndex)}");
                return Answer(HttpStatusCode.OK, true, query, admin);

            default:
                // Allow refuses every verb this service does not know.
                Allow(response, access, verb);
                throw new NotSupportedException(request.HttpMethod);
        }
    }

    /// <summary>
    /// Sets the Allow header and refuses the verb with 405 when it is not among the allowed ones.
    /// </summary>
    private static void Allow(HttpListenerResponse response, HttpMethod allowed, HttpMethod verb)
    {
        response.Headers["Allow"] = string.Join(", ", Verbs(allowed));
        // Verb 0, which means unknown, is always refused, whatever is allowed.
        if (verb == 0 || (allowed & verb) == 0)
            throw new NotSupportedException($"this path does not take {(verb == 0 ? "that method" : verb)}; allowed: {response.Headers["Allow"]}");
    }

    /// <summary>
    /// Lists the verbs in the set in the enum's value order, which is also the order used in the
    /// Allow header.
    /// </summary>
    private static IEnumerable<HttpMethod> Verbs(HttpMethod methods)
        => Enum.GetValues<HttpMethod>().Where(m => (methods & m) != 0);

    private static HttpMethod? AccessOf(Type type)
        => type.GetCustomAttribute<RemoteAccessAttribute>()?.Methods;

    /// <summary>
    /// Inherited attributes count as well, so a class derived from an admin-only class is also
    /// admin-only.
    /// </summary>
    private static bool IsAdminOnly(MemberInfo member) => Attribute.IsDefined(member, typeof(RequiresAdminAttribute), true);

    private static void RequireAdmin(MemberInfo member, bool admin)
    {
        if (!admin && IsAdminOnly(member))
            throw new UnauthorizedAccessException($"{member.Name} is only allowed for the admin user");
    }

    /// <summary>
    /// Only public, readable instance properties that are not indexers and carry [DataMember] are
    /// members; the null check after Select removes the properties without the attribute.
    /// </summary>
    private static IEnumerable<(PropertyInfo Property, DataMemberAttribute Attribute)> Members(Type type)
        => type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
               .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
               .Select(p => (Property: p, Attribute: p.GetCustomAttribute<DataMemberAttribute>(true)!))
               .Where(m => m.Attribute != null);

    /// <summary>
    /// Only public instance methods without parameters and with [OperationContract] can be reached
    /// as operations.
    /// </summary>
    private static IEnumerable<MethodInfo> Operations(Type type)
        => type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
               .Where(m => m.GetParameters().Length == 0 && m.IsDefined(typeof(OperationContractAttribute), true));

    /// <summary>
    /// An exact name wins over a match that ignores case; for example, "log" finds "Log" unless a
    /// member named "log" also exists.
    /// </summary>
    private static PropertyInfo? FindMember(Type type, string name)
    {
        var members = Members(type).Select(m => m.Property).ToList();
        return members.FirstOrDefault(p => p.Name == name)
            ?? members.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    private static MethodInfo? FindOperation(Type type, string name)
    {
        var operations = Operations(type).ToList();
        return operations.FirstOrDefault(m => m.Name == name)
            ?? operations.FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Only a [Comment] placed directly on the member is used, not one inherited from a base.
    /// </summary>
    private static string? CommentOf(MemberInfo? member) => member?.GetCustomAttribute<CommentAttribute>(false)?.Text;

    /// <summary>
    /// The verbs as keys, each with the [Comment] of the resource's handler for it, if any.
    /// </summary>
    private static Dictionary<string, string?> VerbComments(Type type, HttpMethod allowed)
    {
        var result = new Dictionary<string, string?>();
        foreach (HttpMethod verb in Verbs(allowed))
        {
            string? handler = verb switch
            {
                HttpMethod.GET => "HttpGetInternal",
                HttpMethod.POST => "HttpPostInternal",
                HttpMethod.DELETE => "HttpDeleteInternal",
                _ => null,
            };
            // OPTIONS has no handler name, so its comment is always null; the other verbs look up
            // their non-public instance handler.
            result[verb.ToString()] = handler == null ? null : CommentOf(type.GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance));
        }
        return result;
    }

    private static Dictionary<string, object?> DescribeResource(RemoteBaseClass resource, HttpMethod allowed)
    {
        Type type = resource.GetType();
        return new Dictionary<string, object?>
        {
            ["Name"] = resource.ClassName,
            ["RequiresAdmin"] = IsAdminOnly(type),
            ["Methods"] = VerbComments(type, allowed),
            ["Members"] = Members(type).Select(m => new Dictionary<string, object?>
            {
                ["Name"] = m.Property.Name,
                ["Type"] = TypeName(m.Property.PropertyType),
                ["Comment"] = CommentOf(m.Property),
                ["RequiresAdmin"] = IsAdminOnly(m.Property),
            }).ToList(),
            ["Operations"] = Operations(type).Select(o => new Dictionary<string, object?>
            {
                ["Name"] = o.Name,
                ["Returns"] = TypeName(o.ReturnType),
                ["Comment"] = CommentOf(o),
                ["RequiresAdmin"] = IsAdminOnly(o),
            }).ToList(),
        };
    }

    private static Dictionary<string, object?> DescribeOperation(MethodInfo operation, HttpMethod allowed)
        => new()
        {
            ["Name"] = operation.Name,
            ["Returns"] = TypeName(operation.ReturnType),
            ["Comment"] = CommentOf(operation),
            ["RequiresAdmin"] = IsAdminOnly(operation),
            ["Methods"] = Verbs(allowed).ToDictionary(v => v.ToString(), _ => (string?)null),
        };

    /// <summary>
    /// The member's comment is only shown when the path ends at the member itself, not at an
    /// element below it.
    /// </summary>
    private static Dictionary<string, object?> DescribeValue(string? member, string? propertyIndex, MemberInfo? memberInfo, object? value, HttpMethod allowed)
        => new()
        {
            ["Name"] = propertyIndex == null ? member : $"{member}/{propertyIndex}",
            ["Type"] = value == null ? null : TypeName(value.GetType()),
            ["Comment"] = propertyIndex == null ? CommentOf(memberInfo) : null,
            ["Methods"] = Verbs(allowed).ToDictionary(v => v.ToString(), _ => (string?)null),
        };

    private static string TypeName(Type type)
    {
        if (type == typeof(void))
            return "void";
        if (!type.IsGenericType)
            return type.Name;
        // Removes the arity suffix from the type name, so Dictionary`2 of String and Int32 becomes
        // "Dictionary<String, Int32>"; type arguments are named the same way recursively.
        string name = type.Name[..type.Name.IndexOf('`')];
        return $"{name}<{string.Join(", ", type.GetGenericArguments().Select(TypeName))}>";
    }

    private static (HttpStatusCode, byte[]) Answer(HttpStatusCode status, object? value, NameValueCollection query, bool admin)
        => (status, Serialize(value, query, admin));

    private static byte[] Serialize(object? value, NameValueCollection query, bool admin)
    {
        var buffer = new ArrayBufferWriter<byte>();
        using (var writer = new Utf8JsonWriter(buffer, new JsonWriterOptions { Indented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            WriteValue(writer, value, query, admin, 0);
        // The writer is disposed before this line, and disposing flushes it, so WrittenSpan holds
        // the complete JSON.
        return buffer.WrittenSpan.ToArray();
    }

    private static void WriteValue(Utf8JsonWriter writer, object? value, NameValueCollection query, bool admin, int depth)
    {
        // Depth grows by one for each level of nesting; from depth 33 on, values are written as
        // null.
        if (depth > MaxDepth)
        {
            writer.WriteNullValue();
            return;
        }

        switch (value)
        {
            case null:
                writer.WriteNullValue();
                break;
            case string text:
                writer.WriteStringValue(text);
                break;
            case bool flag:
                writer.WriteBooleanValue(flag);
                break;
            case char character:
                writer.WriteStringValue(character.ToString());
                break;
            case Enum enumValue:
                writer.WriteStringValue(enumValue.ToString());
                break;
            case DateTime time:
                writer.WriteStringValue(time);
                break;
            case DateTimeOffset timeWithOffset:
                writer.WriteStringValue(timeWithOffset);
                break;
            case TimeSpan span:
                // The constant format gives, for example, "1.02:03:04" for 1 day, 2 hours, 3
                // minutes and 4 seconds.
                writer.WriteStringValue(span.ToString("c", CultureInfo.InvariantCulture));
                break;
            // JSON numbers cannot be NaN or infinite, so these values are written as the strings
            // "NaN", "Infinity" or "-Infinity".
            case double number when !double.IsFinite(number):
                writer.WriteStringValue(number.ToString(CultureInfo.InvariantCulture));
                break;
            case float number when !float.IsFinite(number):
                writer.WriteStringValue(number.ToString(CultureInfo.InvariantCulture));
                break;
            case decimal or byte or sbyte or short or ushort or int or uint or long or ulong or float or double:
                JsonSerializer.Serialize(writer, value, value.GetType());
                break;
            // Resources are matched before dictionaries and sequences, so a resource that also is
            // a collection is still written through WriteResource.
            case RemoteBaseClass resource:
                WriteResource(writer, resource, query, admin, depth);
                break;
            // Dictionaries have to come before IEnumerable, because they enumerate as well and
            // would otherwise be written as arrays.
            case IDictionary dictionary:
                writer.WriteStartObject();
                foreach (DictionaryEntry entry in dictionary)
                {
                    // A key whose ToString gives null is written as an empty property name.
                    writer.WritePropertyName(entry.Key.ToString() ?? string.Empty);
                    WriteValue(writer, entry.Value, query, admin, depth + 1);
                }
                writer.WriteEndObject();
                break;
            case IEnumerable sequence:
                writer.WriteStartArray();
                foreach (object? item in sequence)
                    WriteValue(writer, item, query, admin, depth + 1);
                writer.WriteEndArray();
                break;
            default:
                // Any other type is written as its ToString text.
                writer.WriteStringValue(value.ToString());
                break;
        }
    }

    private static void WriteResource(Utf8JsonWriter writer, RemoteBaseClass resource, NameValueCollection query, bool admin, int depth)
    {
        // An admin-only resource is written as null for other logins, so its place is kept but its
        // content is not shown.
        if (!admin && IsAdminOnly(resource.GetType()))
        {
            writer.WriteNullValue();
            return;
        }

        // When GET answers something other than the resource, that answer is written in its place,
        // one level deeper.
        object content = resource.HttpGet(query);
        if (!ReferenceEquals(content, resource))
        {
            WriteValue(writer, content, query, admin, depth + 1);
            return;
        }

        writer.WriteStartObject();
        foreach (var (property, attribute) in Members(resource.GetType()))
        {
            if (!admin && IsAdminOnly(property))
                continue;

            object? value = property.GetValue(resource);
            // A nested resource is only written when its [DataMember] has Embed set; for logins
            // other than the admin, an admin-only nested resource is dropped entirely.
            if (value is RemoteBaseClass nested && (!attribute.Embed || (!admin && IsAdminOnly(nested.GetType()))))
                continue;

            writer.WritePropertyName(property.Name);
            WriteValue(writer, value, query, admin, depth + 1);
        }
        writer.WriteEndObject();
    }
}
