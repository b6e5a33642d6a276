/*
 * Describes three types to System.Text.Json up front so they can be read and written without
 * reflecting over their members at run time, with nullable annotations turned off for this file.
 * For each type, a property builder lists the JSON name, CLR type, getter and setter of every
 * member, and a separate writer emits the object directly in a fixed order. The two class types
 * each have a cached public accessor that asks the options for their metadata. They also have a
 * Create_ method that wires a parameterless constructor, the lazy property builder and the writer
 * into object metadata, unless the TryGet helper already supplies type info. The writers take
 * their names from the PropName_ fields rather than from the property metadata, so renaming a JSON
 * field means changing both places.
 */
#nullable disable annotations // Disables nullability for all types in this file

namespace TorleLix.Common;

using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using TorleLix.ServerCommunication.SSO;
using TorleLix.Updater;
using TorleLix.Utilities;

internal partial class SFSerializerContext : System.Text.Json.Serialization.JsonSerializerContext
{
    /// <summary>
    /// Builds metadata for the three ScrapBookAdviceArgs properties. The same options go into every
    /// CreatePropertyInfo call, so each property resolves its converter from one configuration.
    /// </summary>
    private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] ScrapBookAdviceArgsPropInit(global::System.Text.Json.JsonSerializerOptions options)
    {
        // The length must equal the number of slots filled below (0 to 2). Adding a property means
        // growing this array as well as adding its info.
        global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] props = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[3];

        // Server maps to the JSON name server. The getter casts the boxed object. The setter uses
        // Unsafe.Unbox, which requires a value type, to get a reference into the box, so the
        // assignment changes the boxed struct rather than a copy.
        global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string> info0 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::TorleLix.Updater.ScrapBookAdviceArgs),
            Converter = null,
            Getter = static (obj) => ((global::TorleLix.Updater.ScrapBookAdviceArgs)obj).Server,
            Setter = static (obj, value) => global::System.Runtime.CompilerServices.Unsafe.Unbox<global::TorleLix.Updater.ScrapBookAdviceArgs>(obj).Server = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Server",
            JsonPropertyName = "server",
            AttributeProviderFactory = static () => typeof(global::TorleLix.Updater.ScrapBookAdviceArgs).GetProperty("Server", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
        };

        // The attribute lookup is held in a lambda, so no reflection happens when this info is
        // created.
        props[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);
        // With RespectNullableAnnotations enabled in the options, this flag makes writing a null
        // Server fail. With that option off, the flag has no effect.
        props[0].IsGetNullable = false;
        // This is the read side of the same contract: when annotations are respected, a JSON null
        // for server is rejected instead of being stored.
        props[0].IsSetNullable = false;

        // Scrapbook is bound to raw_scrapbook, so an incoming member named scrapbook would not
        // fill it. The setter again writes through the unboxed reference.
        global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string> info1 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::TorleLix.Updater.ScrapBookAdviceArgs),
            Converter = null,
            Getter = static (obj) => ((global::TorleLix.Updater.ScrapBookAdviceArgs)obj).Scrapbook,
            Setter = static (obj, value) => global::System.Runtime.CompilerServices.Unsafe.Unbox<global::TorleLix.Updater.ScrapBookAdviceArgs>(obj).Scrapbook = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Scrapbook",
            JsonPropertyName = "raw_scrapbook",
            AttributeProviderFactory = static () => typeof(global::TorleLix.Updater.ScrapBookAdviceArgs).GetProperty("Scrapbook", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
        };

        props[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info1);
        // Scrapbook gets the same non-nullable contract as Server, for both writing and reading.
        props[1].IsGetNullable = false;
        props[1].IsSetNullable = false;

        // MaxAttrs is a long read from max_attrs. NumberHandling null defers to the options, so a
        // quoted value such as "12" is rejected unless the options allow reading numbers from
        // strings.
        global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<long> info2 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::TorleLix.Updater.ScrapBookAdviceArgs),
            Converter = null,
            Getter = static (obj) => ((global::TorleLix.Updater.ScrapBookAdviceArgs)obj).MaxAttrs,
            Setter = static (obj, value) => global::System.Runtime.CompilerServices.Unsafe.Unbox<global::TorleLix.Updater.ScrapBookAdviceArgs>(obj).MaxAttrs = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "MaxAttrs",
            JsonPropertyName = "max_attrs",
            AttributeProviderFactory = static () => typeof(global::TorleLix.Updater.ScrapBookAdviceArgs).GetProperty("MaxAttrs", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(long), global::System.Array.Empty<global::System.Type>(), null),
        };

        // No nullability flags are set because a long value can never be null.
        props[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info2);

        return props;
    }

    /// <summary>
    /// Writes a ScrapBookAdviceArgs straight to the writer without consulting the property
    /// metadata, always as an object with exactly three members. There is no null check because
    /// value is a struct and always holds an instance.
    /// </summary>
    private void ScrapBookAdviceArgsSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::TorleLix.Updater.ScrapBookAdviceArgs value)
    {
        writer.WriteStartObject();

        // WriteString emits JSON null when the string is null, so a null Server is written as
        // server: null on this path.
        writer.WriteString(PropName_server, value.Server);
        writer.WriteString(PropName_raw_scrapbook, value.Scrapbook);
        // WriteNumber always emits a number token. For example, MaxAttrs 5 is written as
        // max_attrs: 5, never as "5".
        writer.WriteNumber(PropName_max_attrs, value.MaxAttrs);

        // This must pair with WriteStartObject above. A writer that validates its output throws if
        // objects are left unbalanced.
        writer.WriteEndObject();
    }

    /// <summary>
    /// Public handle for StatusResponse metadata, for use as in JsonSerializer.Deserialize(json,
    /// context.StatusResponse).
    /// </summary>
    public System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::TorleLix.Updater.StatusResponse> StatusResponse
    {
        // The first read asks Options to resolve the type and caches the result in
        // _StatusResponse; later reads return the cached instance. The cast assumes the options
        // return info typed exactly for StatusResponse.
        get => _StatusResponse ??= (System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::TorleLix.Updater.StatusResponse>)Options.GetTypeInfo(typeof(global::TorleLix.Updater.StatusResponse))!;
    }

    /// <summary>
    /// Produces the metadata that treats StatusResponse as a JSON object built from its
    /// parameterless constructor and property setters.
    /// </summary>
    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::TorleLix.Updater.StatusResponse> Create_StatusResponse(global::System.Text.Json.JsonSerializerOptions options)
    {
        // When the helper already yields type info for StatusResponse, that info is used as is and
        // the object description below is never built.
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::TorleLix.Updater.StatusResponse>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::TorleLix.Updater.StatusResponse> jsonTypeInfo))
        {
            // StatusResponsePropInit runs only when the property initializer is invoked. It
            // captures the outer options instead of using the lambda's own argument.
            global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::TorleLix.Updater.StatusResponse> objectInfo = new()
            {
                ObjectCreator = static () => new global::TorleLix.Updater.StatusResponse(),
                ObjectWithParameterizedConstructorCreator = null,
                PropertyMetadataInitializer = _ => StatusResponsePropInit(options),
                ConstructorParameterMetadataInitializer = null,
                ConstructorAttributeProviderFactory = static () => typeof(global::TorleLix.Updater.StatusResponse).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, global::System.Array.Empty<global::System.Type>(), null),
                SerializeHandler = StatusResponseSerializeHandler
            };

            // CreateObjectInfo combines the creator, property initializer and SerializeHandler
            // into typed metadata bound to these options.
            jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::TorleLix.Updater.StatusResponse>(options, objectInfo);
            // A null value leaves number handling entirely to the options.
            jsonTypeInfo.NumberHandling = null;
        }

        // This is set on both branches, so every returned info records this context as the
        // resolver that produced it.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Builds metadata for the eight StatusResponse properties. StatusResponse is a class, so its
    /// setters cast the object and assign directly, with no unboxing.
    /// </summary>
    private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] StatusResponsePropInit(global::System.Text.Json.JsonSerializerOptions options)
    {
        // One slot for each of the eight properties filled below (0 to 7).
        global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] props = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[8];

        // Notice maps to notice. No nullability flags are set after creation, so it keeps whatever
        // CreatePropertyInfo chose, unlike News at the end.
        global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string> info0 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::TorleLix.Updater.StatusResponse),
            Converter = null,
            Getter = static (obj) => ((global::TorleLix.Updater.StatusResponse)obj).Notice,
            Setter = static (obj, value) => ((global::TorleLix.Updater.StatusResponse)obj).Notice = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Notice",
            JsonPropertyName = "notice",
            AttributeProviderFactory = static () => typeof(global::TorleLix.Updater.StatusResponse).GetProperty("Notice", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
        };

        props[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);

        // UserAgent is read from and written to user_agent.
        global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string> info1 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::TorleLix.Updater.StatusResponse),
            Converter = null,
            Getter = static (obj) => ((global::TorleLix.Updater.StatusResponse)obj).UserAgent,
            Setter = static (obj, value) => ((global::TorleLix.Updater.StatusResponse)obj).UserAgent = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "UserAgent",
            JsonPropertyName = "user_agent",
            AttributeProviderFactory = static () => typeof(global::TorleLix.Updater.StatusResponse).GetProperty("UserAgent", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
        };

        props[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info1);

        // LatestVersionRelease is an int, so a JSON number above 2147483647 or one with a fraction
        // fails to read. The beta, alpha and nightly entries below follow the same limits.
        global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int> info2 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::TorleLix.Updater.StatusResponse),
            Converter = null,
            Getter = static (obj) => ((global::TorleLix.Updater.StatusResponse)obj).LatestVersionRelease,
            Setter = static (obj, value) => ((global::TorleLix.Updater.StatusResponse)obj).LatestVersionRelease = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "LatestVersionRelease",
            JsonPropertyName = "latest_version_release",
            AttributeProviderFactory = static () => typeof(global::TorleLix.Updater.StatusResponse).GetProperty("LatestVersionRelease", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null),
        };

        props[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info2);

        // Beta channel version, stored under latest_version_beta.
        global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int> info3 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::TorleLix.Updater.StatusResponse),
            Converter = null,
            Getter = static (obj) => ((global::TorleLix.Updater.StatusResponse)obj).LatestVersionBeta,
            Setter = static (obj, value) => ((global::TorleLix.Updater.StatusResponse)obj).LatestVersionBeta = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "LatestVersionBeta",
            JsonPropertyName = "latest_version_beta",
            AttributeProviderFactory = static () => typeof(global::TorleLix.Updater.StatusResponse).GetProperty("LatestVersionBeta", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null),
        };

        props[3] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info3);

        // Alpha channel version, stored under latest_version_alpha.
        global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int> info4 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::TorleLix.Updater.StatusResponse),
            Converter = null,
            Getter = static (obj) => ((global::TorleLix.Updater.StatusResponse)obj).LatestVersionAlpha,
            Setter = static (obj, value) => ((global::TorleLix.Updater.StatusResponse)obj).LatestVersionAlpha = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "LatestVersionAlpha",
            JsonPropertyName = "latest_version_alpha",
            AttributeProviderFactory = static () => typeof(global::TorleLix.Updater.StatusResponse).GetProperty("LatestVersionAlpha", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null),
        };

        props[4] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info4);

        // Nightly channel version, stored under latest_version_nightly.
        global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int> info5 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::TorleLix.Updater.StatusResponse),
            Converter = null,
            Getter = static (obj) => ((global::TorleLix.Updater.StatusResponse)obj).LatestVersionNightly,
            Setter = static (obj, value) => ((global::TorleLix.Updater.StatusResponse)obj).LatestVersionNightly = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "LatestVersionNightly",
            JsonPropertyName = "latest_version_nightly",
            AttributeProviderFactory = static () => typeof(global::TorleLix.Updater.StatusResponse).GetProperty("LatestVersionNightly", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null),
        };

        props[5] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info5);

        // AppVersion alone is a long, so a value such as 3000000000 reads here, while it would
        // overflow the int version fields.
        global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<long> info6 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::TorleLix.Updater.StatusResponse),
            Converter = null,
            Getter = static (obj) => ((global::TorleLix.Updater.StatusResponse)obj).AppVersion,
            Setter = static (obj, value) => ((global::TorleLix.Updater.StatusResponse)obj).AppVersion = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "AppVersion",
            JsonPropertyName = "app_version",
            AttributeProviderFactory = static () => typeof(global::TorleLix.Updater.StatusResponse).GetProperty("AppVersion", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(long), global::System.Array.Empty<global::System.Type>(), null),
        };

        props[6] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info6);

        // News is a string-to-string dictionary under news. Each JSON member becomes one entry,
        // and a member whose value is not a string fails to read.
        global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.Dictionary<string, string>> info7 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::TorleLix.Updater.StatusResponse),
            Converter = null,
            Getter = static (obj) => ((global::TorleLix.Updater.StatusResponse)obj).News,
            Setter = static (obj, value) => ((global::TorleLix.Updater.StatusResponse)obj).News = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "News",
            JsonPropertyName = "news",
            AttributeProviderFactory = static () => typeof(global::TorleLix.Updater.StatusResponse).GetProperty("News", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.Collections.Generic.Dictionary<string, string>), global::System.Array.Empty<global::System.Type>(), null),
        };

        props[7] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info7);
        // News is marked non-nullable for both directions. With nullable annotations respected,
        // writing a null News or reading a JSON null for news fails.
        props[7].IsGetNullable = false;
        props[7].IsSetNullable = false;

        // Slots are returned in order 0 to 7, which is also the order in which
        // StatusResponseSerializeHandler writes the members.
        return props;
    }

    /// <summary>
    /// Writes a StatusResponse directly, always emitting all eight members in a fixed order. No
    /// property metadata is consulted here.
    /// </summary>
    private void StatusResponseSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::TorleLix.Updater.StatusResponse? value)
    {
        // StatusResponse is a reference type, so a null value is written as the JSON literal null
        // instead of as an object.
        if (value is null)
        {
            writer.WriteNullValue();
            // Returning here stops the writer from opening an object after the null token.
            return;
        }

        writer.WriteStartObject();

        // A null Notice or UserAgent becomes a member with the value null, because WriteString
        // writes null for a null string.
        writer.WriteString(PropName_notice, value.Notice);
        writer.WriteString(PropName_user_agent, value.UserAgent);
        // The four channel versions are written as plain numbers. For example, LatestVersionBeta
        // 42 is written as 42, not "42".
        writer.WriteNumber(PropName_latest_version_release, value.LatestVersionRelease);
        writer.WriteNumber(PropName_latest_version_beta, value.LatestVersionBeta);
        writer.WriteNumber(PropName_latest_version_alpha, value.LatestVersionAlpha);
        writer.WriteNumber(PropName_latest_version_nightly, value.LatestVersionNightly);
        // AppVersion is written from its full long value, so no truncation to int occurs.
        writer.WriteNumber(PropName_app_version, value.AppVersion);
        // Only the member name is written here. The dictionary handler must then write exactly one
        // value for it, or the object cannot be closed cleanly.
        writer.WritePropertyName(PropName_news);
        DictionaryStringStringSerializeHandler(writer, value.News);

        // Closes the object opened above. This step is never reached on the null path.
        writer.WriteEndObject();
    }

    /// <summary>
    /// Public handle for MailCredentials metadata, cached in the same way as StatusResponse.
    /// </summary>
    public System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::TorleLix.Utilities.MailCredentials> MailCredentials
    {
        // Resolved through Options on the first read and stored in _MailCredentials; later reads
        // reuse that instance.
        get => _MailCredentials ??= (System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::TorleLix.Utilities.MailCredentials>)Options.GetTypeInfo(typeof(global::TorleLix.Utilities.MailCredentials))!;
    }

    /// <summary>
    /// Built the same way as Create_StatusResponse, but pointing at the MailCredentials
    /// constructor, MailCredentialsPropInit and MailCredentialsSerializeHandler.
    /// </summary>
    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::TorleLix.Utilities.MailCredentials> Create_MailCredentials(global::System.Text.Json.JsonSerializerOptions options)
    {
        // Skips building the object description when the helper already supplies MailCredentials
        // info.
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::TorleLix.Utilities.MailCredentials>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::TorleLix.Utilities.MailCredentials> jsonTypeInfo))
        {
            // Instances come from the parameterless constructor and are then filled through
            // setters. The property list is only built when the initializer is invoked.
            global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::TorleLix.Utilities.MailCredentials> objectInfo = new()
            {
                ObjectCreator = static () => new global::TorleLix.Utilities.MailCredentials(),
                ObjectWithParameterizedConstructorCreator = null,
                PropertyMetadataInitializer = _ => MailCredentialsPropInit(options),
                ConstructorParameterMetadataInitializer = null,
                ConstructorAttributeProviderFactory = static () => typeof(global::TorleLix.Utilities.MailCredentials).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, global::System.Array.Empty<global::System.Type>(), null),
                SerializeHandler = MailCredentialsSerializeHandler
            };

            // The creator, lazy property list and writer become typed metadata for these options.
            jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::TorleLix.Utilities.MailCredentials>(options, objectInfo);
            // Number handling for MailCredentials follows the options.
            jsonTypeInfo.NumberHandling = null;
        }

        // Applies to both the helper-supplied info and the newly built info.
        jsonTypeInfo.OriginatingResolver = this;
        // The caller gets one info per call. Caching happens only in the MailCredentials accessor,
        // not here.
        return jsonTypeInfo;
    }
}
