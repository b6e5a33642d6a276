/*
 * Describes, for System.Text.Json, how three value types (ErrorReport, ScrapBookAdvice,
 * ScrapBookAdviceArgs) map to JSON objects, and writes SFAccountSessionToken instances directly.
 * Each public contract property asks Options for its type's metadata on first read and caches the
 * result in a backing field. Each Create_ method builds that metadata. It either adopts a
 * converter registered on the options at run time, or describes the type through a parameterless
 * creator, a lazily built property table and a write handler. Reading fills a new instance through
 * the property setters in that table. The write handler emits the same JSON names in a fixed order
 * without consulting the table.
 */
#pragma warning disable CS8669
#nullable enable

namespace TorleLix.Common
{
    using System;
    using System.Text.Json;
    using System.Text.Json.Nodes;
    using System.Text.Json.Serialization;
    using System.Text.Json.Serialization.Metadata;
    using TorleLix.ServerCommunication.SSO;
    using TorleLix.Updater;

    internal partial class SFSerializerContext : JsonSerializerContext
    {
        /// <summary>
        /// Writes a session token as one flat JSON object with the keys token_type, expires_in,
        /// access_token and refresh_token, in that order. Key spellings come from the PropName_
        /// members. No ignore conditions or naming options are applied here, so every member is
        /// always written.
        /// </summary>
        private void SFAccountSessionTokenSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::TorleLix.ServerCommunication.SSO.SFAccountSessionToken? value)
        {
            // A null token becomes the JSON literal null instead of an object. This check is
            // needed because this handler takes a nullable reference, unlike the struct handlers
            // below.
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }
            writer.WriteStartObject();
            // Utf8JsonWriter writes a null string value as JSON null. A missing TokenType
            // therefore gives "token_type": null rather than an omitted key.
            writer.WriteString(PropName_token_type, value.TokenType);
            // ExpiresIn is written as a JSON number, not a string. A reader expecting "3600" in
            // quotes would not match output such as 3600.
            writer.WriteNumber(PropName_expires_in, value.ExpiresIn);
            writer.WriteString(PropName_access_token, value.AccessToken);
            writer.WriteString(PropName_refresh_token, value.RefreshToken);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
#pragma warning disable SYSLIB1223 // Type or its member is not recognized by the built-in type info resolver, however has a source-generated equivalent.
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::TorleLix.Updater.ErrorReport> ErrorReport
        {
            // The first read calls Options.GetTypeInfo and stores the cast result in _ErrorReport,
            // so later reads return that same instance. The ??= is not synchronised, so concurrent
            // first reads may each resolve the contract and the last assignment is kept.
            get => _ErrorReport ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::TorleLix.Updater.ErrorReport>)Options.GetTypeInfo(typeof(global::TorleLix.Updater.ErrorReport));
        }
#pragma warning restore SYSLIB1223

        /// <summary>
        /// Builds the ErrorReport contract for the given options. The same options are captured by
        /// the property initializer lambda below, so the property table is built against them and
        /// not against whatever options exist later.
        /// </summary>
        private JsonTypeInfo<global::TorleLix.Updater.ErrorReport> Create_ErrorReport(JsonSerializerOptions options)
        {
            // If the options carry a converter for ErrorReport, the helper returns a contract
            // wrapping that converter. The whole property description is then skipped, and the
            // converter alone decides the JSON shape.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::TorleLix.Updater.ErrorReport>(options, out JsonTypeInfo<global::TorleLix.Updater.ErrorReport> jsonTypeInfo))
            {
                // ObjectCreator uses the parameterless constructor. Deserialization therefore
                // starts from default field values and fills only the keys present in the JSON,
                // leaving absent ones at their defaults. PropertyMetadataInitializer is a lambda,
                // so ErrorReportPropInit runs only when the property list is first needed. The
                // constructor lookup is also deferred and only serves attribute queries.
                var objectInfo = new JsonObjectInfoValues<global::TorleLix.Updater.ErrorReport>
                {
                    ObjectCreator = static () => new global::TorleLix.Updater.ErrorReport(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => ErrorReportPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = () => typeof(global::TorleLix.Updater.ErrorReport).GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public, binder: null, global::System.Array.Empty<global::System.Type>(), modifiers: null),
                    SerializeHandler = ErrorReportSerializeHandler
                };

                // CreateObjectInfo combines the creator, lazy property initializer and write
                // handler with the options into a JsonTypeInfo. SerializeHandler gives the
                // serializer a direct writing path that bypasses per-property dispatch.
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::TorleLix.Updater.ErrorReport>(options, objectInfo);
                // A null NumberHandling sets no type-level override, so the number rules in the
                // options apply to Version and every other numeric member.
                jsonTypeInfo.NumberHandling = null;
            }

            // Both branches reach this assignment, so even a converter-backed contract records
            // this context as the resolver that produced it.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        /// <summary>
        /// Returns one metadata entry per ErrorReport property, mapping each C# property to its
        /// snake_case or lowercase JSON name. When reading, the serializer matches incoming keys
        /// against these JSON names and calls the matching setter.
        /// </summary>
        private static JsonPropertyInfo[] ErrorReportPropInit(JsonSerializerOptions options)
        {
            // The array length of 7 must equal the number of entries filled below. Adding a
            // property means growing this array and using the next free index, or the assignment
            // throws IndexOutOfRangeException.
            var properties = new JsonPropertyInfo[7];

            // The Getter casts the boxed object to ErrorReport, which copies the struct before
            // reading StackTrace. The Setter uses Unsafe.Unbox, which yields a reference into the
            // box. That makes the assignment change the boxed instance the serializer is filling;
            // assigning through a cast would change only a discarded copy.
            var info0 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::TorleLix.Updater.ErrorReport),
                Converter = null,
                Getter = static obj => ((global::TorleLix.Updater.ErrorReport)obj).StackTrace,
                Setter = static (obj, value) => global::System.Runtime.CompilerServices.Unsafe.Unbox<global::TorleLix.Updater.ErrorReport>(obj).StackTrace = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "StackTrace",
                JsonPropertyName = "stacktrace",
                AttributeProviderFactory = () => typeof(global::TorleLix.Updater.ErrorReport).GetProperty("StackTrace", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Public, binder: null, typeof(string), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };
            // The property name string and typeof(string) in the attribute factory must match the
            // declared property. Otherwise GetProperty returns null and attributes on StackTrace
            // are not found.
            properties[0] = JsonMetadataServices.CreatePropertyInfo<string>(options, info0);
            // Marks StackTrace as non-nullable for reads and writes. When nullable-annotation
            // checking is enabled on the options, a JSON null for "stacktrace" or a null value on
            // write raises an error instead of passing through.
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;

            // Version is an int, so it gets no nullability flags: a value type can never hold
            // null, and a JSON null for "version" fails conversion.
            var info1 = new JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::TorleLix.Updater.ErrorReport),
                Converter = null,
                Getter = static obj => ((global::TorleLix.Updater.ErrorReport)obj).Version,
                Setter = static (obj, value) => global::System.Runtime.CompilerServices.Unsafe.Unbox<global::TorleLix.Updater.ErrorReport>(obj).Version = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Version",
                JsonPropertyName = "version",
                AttributeProviderFactory = () => typeof(global::TorleLix.Updater.ErrorReport).GetProperty("Version", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Public, binder: null, typeof(int), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };
            // Version is the only numeric entry in ErrorReport. It inherits number handling from
            // the options because this entry sets none.
            properties[1] = JsonMetadataServices.CreatePropertyInfo<int>(options, info1);

            // AdditionalInfo appears in JSON as "additional_info". The differing C# and JSON names
            // are why PropertyName and JsonPropertyName are set separately.
            var info2 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::TorleLix.Updater.ErrorReport),
                Converter = null,
                Getter = static obj => ((global::TorleLix.Updater.ErrorReport)obj).AdditionalInfo,
                Setter = static (obj, value) => global::System.Runtime.CompilerServices.Unsafe.Unbox<global::TorleLix.Updater.ErrorReport>(obj).AdditionalInfo = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "AdditionalInfo",
                JsonPropertyName = "additional_info",
                AttributeProviderFactory = () => typeof(global::TorleLix.Updater.ErrorReport).GetProperty("AdditionalInfo", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Public, binder: null, typeof(string), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };
            // Like every string member of this struct, AdditionalInfo is flagged non-nullable in
            // both directions just below.
            properties[2] = JsonMetadataServices.CreatePropertyInfo<string>(options, info2);
            properties[2].IsGetNullable = false;
            properties[2].IsSetNullable = false;

            // OperatingSystem maps to the short key "os". Renaming the C# property does not change
            // the JSON because JsonPropertyName is fixed here.
            var info3 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::TorleLix.Updater.ErrorReport),
                Converter = null,
                Getter = static obj => ((global::TorleLix.Updater.ErrorReport)obj).OperatingSystem,
                Setter = static (obj, value) => global::System.Runtime.CompilerServices.Unsafe.Unbox<global::TorleLix.Updater.ErrorReport>(obj).OperatingSystem = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "OperatingSystem",
                JsonPropertyName = "os",
                AttributeProviderFactory = () => typeof(global::TorleLix.Updater.ErrorReport).GetProperty("OperatingSystem", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Public, binder: null, typeof(string), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };
            // Registers OperatingSystem at index 3, which follows the same order the write handler
            // uses for its keys.
            properties[3] = JsonMetadataServices.CreatePropertyInfo<string>(options, info3);
            properties[3].IsGetNullable = false;
            properties[3].IsSetNullable = false;

            // Arch keeps its spelling and only becomes lowercase "arch" in JSON.
            var info4 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::TorleLix.Updater.ErrorReport),
                Converter = null,
                Getter = static obj => ((global::TorleLix.Updater.ErrorReport)obj).Arch,
                Setter = static (obj, value) => global::System.Runtime.CompilerServices.Unsafe.Unbox<global::TorleLix.Updater.ErrorReport>(obj).Arch = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Arch",
                JsonPropertyName = "arch",
                AttributeProviderFactory = () => typeof(global::TorleLix.Updater.ErrorReport).GetProperty("Arch", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Public, binder: null, typeof(string), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };
            // Index 4 is Arch, matching its position in ErrorReportSerializeHandler.
            properties[4] = JsonMetadataServices.CreatePropertyInfo<string>(options, info4);
            properties[4].IsGetNullable = false;
            properties[4].IsSetNullable = false;

            // ErrorText maps to "error_text", the snake_case form used by the other multi-word
            // keys.
            var info5 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::TorleLix.Updater.ErrorReport),
                Converter = null,
                Getter = static obj => ((global::TorleLix.Updater.ErrorReport)obj).ErrorText,
                Setter = static (obj, value) => global::System.Runtime.CompilerServices.Unsafe.Unbox<global::TorleLix.Updater.ErrorReport>(obj).ErrorText = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ErrorText",
                JsonPropertyName = "error_text",
                AttributeProviderFactory = () => typeof(global::TorleLix.Updater.ErrorReport).GetProperty("ErrorText", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Public, binder: null, typeof(string), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };
            // ErrorText is registered at index 5 and flagged non-nullable like the other strings.
            properties[5] = JsonMetadataServices.CreatePropertyInfo<string>(options, info5);
            properties[5].IsGetNullable = false;
            properties[5].IsSetNullable = false;

            // HWID maps to "hwid". It is the last entry, so it takes the final index of the
            // seven-slot array.
            var info6 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::TorleLix.Updater.ErrorReport),
                Converter = null,
                Getter = static obj => ((global::TorleLix.Updater.ErrorReport)obj).HWID,
                Setter = static (obj, value) => global::System.Runtime.CompilerServices.Unsafe.Unbox<global::TorleLix.Updater.ErrorReport>(obj).HWID = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "HWID",
                JsonPropertyName = "hwid",
                AttributeProviderFactory = () => typeof(global::TorleLix.Updater.ErrorReport).GetProperty("HWID", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Public, binder: null, typeof(string), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };
            // Index 6 is the highest valid index for an array of length 7, which completes the
            // table.
            properties[6] = JsonMetadataServices.CreatePropertyInfo<string>(options, info6);
            properties[6].IsGetNullable = false;
            properties[6].IsSetNullable = false;

            // The returned array order is the order the serializer uses when it walks properties
            // through metadata rather than through the write handler.
            return properties;
        }

        /// <summary>
        /// Writes an ErrorReport as a flat object with seven keys in a fixed order. There is no
        /// null check because ErrorReport is a struct and the parameter cannot be null.
        /// </summary>
        private void ErrorReportSerializeHandler(System.Text.Json.Utf8JsonWriter writer, global::TorleLix.Updater.ErrorReport value)
        {
            // Keys are written in the same order as the property table, so JSON from this path and
            // from metadata-driven writing has the same layout.
            writer.WriteStartObject();
            // A null StackTrace is written as JSON null here even though the property table marks
            // it non-nullable. This path does not check annotations.
            writer.WriteString(PropName_stacktrace, value.StackTrace);
            // Version is written as a bare JSON number, for example 42, never quoted.
            writer.WriteNumber(PropName_version, value.Version);
            writer.WriteString(PropName_additional_info, value.AdditionalInfo);
            writer.WriteString(PropName_os, value.OperatingSystem);
            writer.WriteString(PropName_arch, value.Arch);
            writer.WriteString(PropName_error_text, value.ErrorText);
            writer.WriteString(PropName_hwid, value.HWID);
            // Closes the object opened above. Each WriteStartObject needs exactly one
            // WriteEndObject, or the writer throws or leaves unbalanced JSON.
            writer.WriteEndObject();
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
#pragma warning disable SYSLIB1223 // Type or its member is not recognized by the built-in type info resolver, however has a source-generated equivalent.
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::TorleLix.Updater.ScrapBookAdvice> ScrapBookAdvice
        {
            // Lazily fetches and caches the ScrapBookAdvice contract in _ScrapBookAdvice, in the
            // same way as the ErrorReport property above.
            get => _ScrapBookAdvice ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::TorleLix.Updater.ScrapBookAdvice>)Options.GetTypeInfo(typeof(global::TorleLix.Updater.ScrapBookAdvice));
        }
#pragma warning restore SYSLIB1223

        /// <summary>
        /// Builds the ScrapBookAdvice contract. A converter registered on the options takes
        /// precedence; otherwise the object is described through a parameterless creator and two
        /// properties.
        /// </summary>
        private JsonTypeInfo<global::TorleLix.Updater.ScrapBookAdvice> Create_ScrapBookAdvice(JsonSerializerOptions options)
        {
            // A true result means the runtime converter fully decides how ScrapBookAdvice is read
            // and written, and the metadata below is not built.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::TorleLix.Updater.ScrapBookAdvice>(options, out JsonTypeInfo<global::TorleLix.Updater.ScrapBookAdvice> jsonTypeInfo))
            {
                var objectInfo = new JsonObjectInfoValues<global::TorleLix.Updater.ScrapBookAdvice>
                {
                    // Instances start from the parameterless constructor, so a JSON object that
                    // lacks "new_count" leaves NewCount at its default.
                    ObjectCreator = static () => new global::TorleLix.Updater.ScrapBookAdvice(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => ScrapBookAdvicePropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = () => typeof(global::TorleLix.Updater.ScrapBookAdvice).GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public, binder: null, global::System.Array.Empty<global::System.Type>(), modifiers: null),
                    SerializeHandler = ScrapBookAdviceSerializeHandler
                };

                // Combines the creator, lazy property list and write handler into the contract for
                // these options.
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::TorleLix.Updater.ScrapBookAdvice>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            // Tags the contract with this context as its resolver on both the converter path and
            // the metadata path.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        /// <summary>
        /// Maps PlayerName to "player_name" and NewCount to "new_count". Incoming keys are matched
        /// against these names when reading.
        /// </summary>
        private static JsonPropertyInfo[] ScrapBookAdvicePropInit(JsonSerializerOptions options)
        {
            // Two slots, one per property filled below. The size must grow with any added entry.
            var properties = new JsonPropertyInfo[2];

            // The Setter unboxes by reference so that the assignment reaches the boxed
            // ScrapBookAdvice being filled, not a copy.
            var info0 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::TorleLix.Updater.ScrapBookAdvice),
                Converter = null,
                Getter = static obj => ((global::TorleLix.Updater.ScrapBookAdvice)obj).PlayerName,
                Setter = static (obj, value) => global::System.Runtime.CompilerServices.Unsafe.Unbox<global::TorleLix.Updater.ScrapBookAdvice>(obj).PlayerName = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "PlayerName",
                JsonPropertyName = "player_name",
                AttributeProviderFactory = () => typeof(global::TorleLix.Updater.ScrapBookAdvice).GetProperty("PlayerName", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Public, binder: null, typeof(string), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };
            // PlayerName is flagged non-nullable for reading and writing, so with annotation
            // checking enabled a JSON null for "player_name" is rejected.
            properties[0] = JsonMetadataServices.CreatePropertyInfo<string>(options, info0);
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;

            // NewCount is a long, so the JSON value must fit in a 64-bit signed integer. A value
            // beyond that range, or a fractional number, fails conversion.
            var info1 = new JsonPropertyInfoValues<long>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::TorleLix.Updater.ScrapBookAdvice),
                Converter = null,
                Getter = static obj => ((global::TorleLix.Updater.ScrapBookAdvice)obj).NewCount,
                Setter = static (obj, value) => global::System.Runtime.CompilerServices.Unsafe.Unbox<global::TorleLix.Updater.ScrapBookAdvice>(obj).NewCount = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "NewCount",
                JsonPropertyName = "new_count",
                AttributeProviderFactory = () => typeof(global::TorleLix.Updater.ScrapBookAdvice).GetProperty("NewCount", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Public, binder: null, typeof(long), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };
            // The long entry has no nullability flags because a value type cannot hold null.
            properties[1] = JsonMetadataServices.CreatePropertyInfo<long>(options, info1);

            return properties;
        }

        /// <summary>
        /// Writes ScrapBookAdvice as a two-key object. No null check is needed because the
        /// parameter is a struct.
        /// </summary>
        private void ScrapBookAdviceSerializeHandler(System.Text.Json.Utf8JsonWriter writer, global::TorleLix.Updater.ScrapBookAdvice value)
        {
            // The key order player_name then new_count matches the property table indexes 0 and 1.
            writer.WriteStartObject();
            writer.WriteString(PropName_player_name, value.PlayerName);
            // NewCount is emitted as a JSON number at full 64-bit width, for example 9000000000
            // without rounding.
            writer.WriteNumber(PropName_new_count, value.NewCount);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
#pragma warning disable SYSLIB1223 // Type or its member is not recognized by the built-in type info resolver, however has a source-generated equivalent.
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::TorleLix.Updater.ScrapBookAdviceArgs> ScrapBookAdviceArgs
        {
            // Lazily resolves ScrapBookAdviceArgs through Options and keeps the result in
            // _ScrapBookAdviceArgs for later reads.
            get => _ScrapBookAdviceArgs ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::TorleLix.Updater.ScrapBookAdviceArgs>)Options.GetTypeInfo(typeof(global::TorleLix.Updater.ScrapBookAdviceArgs));
        }
#pragma warning restore SYSLIB1223

        /// <summary>
        /// Builds the ScrapBookAdviceArgs contract. It follows the same two-way choice as the other
        /// Create_ methods: a runtime converter if the options have one, otherwise an object
        /// description.
        /// </summary>
        private JsonTypeInfo<global::TorleLix.Updater.ScrapBookAdviceArgs> Create_ScrapBookAdviceArgs(JsonSerializerOptions options)
        {
            // With a converter registered for ScrapBookAdviceArgs, this branch is skipped and only
            // the resolver tag below is applied.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::TorleLix.Updater.ScrapBookAdviceArgs>(options, out JsonTypeInfo<global::TorleLix.Updater.ScrapBookAdviceArgs> jsonTypeInfo))
            {
                var objectInfo = new JsonObjectInfoValues<global::TorleLix.Updater.ScrapBookAdviceArgs>
                {
                    // Deserialized ScrapBookAdviceArgs values start from the parameterless
                    // constructor. The property list and write handler are bound here, and the
                    // property list is built only when first needed.
                    ObjectCreator = static () => new global::TorleLix.Updater.ScrapBookAdviceArgs(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => ScrapBookAdviceArgsPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = () => typeof(global::TorleLix.Updater.ScrapBookAdviceArgs).GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public, binder: null, global::System.Array.Empty<global::System.Type>(), modifiers: null),
                    SerializeHandler = ScrapBookAdviceArgsSerializeHandler
                };

                // Creates the object contract for these options, with no type-level override of
                // number handling.
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::TorleLix.Updater.ScrapBookAdviceArgs>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            // Records this context as the origin of the contract before returning it, in both
            // branches.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
