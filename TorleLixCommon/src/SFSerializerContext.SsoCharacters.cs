/*
 * Supplies prebuilt System.Text.Json contracts for the account sign-in record, a single linked
 * game character, and the wrapper that holds a list of such characters, so member access goes
 * through compiled lambdas instead of reflection. Each Create_ method either takes a converter
 * that the options register at runtime or builds object metadata from a parameterless creator, a
 * property initializer that runs later, and a serialize handler. The property initializers map
 * every CLR property to its JSON key and accessors for reading, while the serialize handlers write
 * those same keys straight to a Utf8JsonWriter in a fixed order. Every created contract is stamped
 * with this context as its origin.
 */
using TorleLix.ServerCommunication.SSO;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace TorleLix.Common
{
    internal partial class SFSerializerContext : JsonSerializerContext, IJsonTypeInfoResolver
    {
        /// <summary>
        /// Builds the contract for the sign-in record; called with the options being resolved, and
        /// the result should be reused rather than rebuilt per call.
        /// </summary>
        private JsonTypeInfo<SFAccountInformation> Create_SFAccountInformation(JsonSerializerOptions options)
        {
            // When the options carry a runtime converter for this type, that converter's metadata
            // wins and the whole object description below is skipped, so the serialize handler and
            // property initializer are never used for it.
            if (!TryGetTypeInfoForRuntimeCustomConverter<SFAccountInformation>(options, out JsonTypeInfo<SFAccountInformation> jsonTypeInfo))
            {
                // The type must keep a public or non-public parameterless constructor, because
                // ObjectCreator calls it for every object read and
                // ConstructorAttributeProviderFactory looks it up by an empty parameter list.
                JsonObjectInfoValues<SFAccountInformation> objectInfo = new JsonObjectInfoValues<SFAccountInformation>
                {
                    ObjectCreator = static () => new SFAccountInformation(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => SFAccountInformationPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = static () => typeof(SFAccountInformation).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, global::System.Array.Empty<global::System.Type>(), null),
                    SerializeHandler = SFAccountInformationSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<SFAccountInformation>(options, objectInfo);
                // Null here means no type-level number rule, so each property falls back to the
                // options' NumberHandling.
                jsonTypeInfo.NumberHandling = null;
            }

            // Set on both branches so the serializer can tell this context produced the contract,
            // including the runtime-converter case.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        /// <summary>
        /// Order in this array is the order the properties are described: token, account, sso; the
        /// JSON keys are the lower-case names, so {"token":…,"account":…,"sso":[…]} maps back onto
        /// Token, Account and Sso.
        /// </summary>
        private static JsonPropertyInfo[] SFAccountInformationPropInit(JsonSerializerOptions options)
        {
            JsonPropertyInfo[] properties = new JsonPropertyInfo[3];

            // Describes Token: read and written through the compiled getter and setter, with the
            // null-forgiving setter letting the serializer assign whatever the converter produced.
            JsonPropertyInfoValues<SFAccountSessionToken> info0 = new JsonPropertyInfoValues<SFAccountSessionToken>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(SFAccountInformation),
                Converter = null,
                Getter = static obj => ((SFAccountInformation)obj).Token,
                Setter = static (obj, value) => ((SFAccountInformation)obj).Token = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Token",
                JsonPropertyName = "token",
                AttributeProviderFactory = static () => typeof(SFAccountInformation).GetProperty("Token", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(SFAccountSessionToken), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[0] = JsonMetadataServices.CreatePropertyInfo<SFAccountSessionToken>(options, info0);
            // Both flags false mark the property as non-nullable; when the options enable
            // RespectNullableAnnotations, a null Token on writing or a JSON null on reading raises
            // an error, otherwise the flags have no effect.
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;

            // Describes Account with the same accessor pattern as Token; the JSON key "account"
            // must match the key written in SFAccountInformationSerializeHandler or a round trip
            // loses the value.
            JsonPropertyInfoValues<SFAccount> info1 = new JsonPropertyInfoValues<SFAccount>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(SFAccountInformation),
                Converter = null,
                Getter = static obj => ((SFAccountInformation)obj).Account,
                Setter = static (obj, value) => ((SFAccountInformation)obj).Account = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Account",
                JsonPropertyName = "account",
                AttributeProviderFactory = static () => typeof(SFAccountInformation).GetProperty("Account", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(SFAccount), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[1] = JsonMetadataServices.CreatePropertyInfo<SFAccount>(options, info1);
            properties[1].IsGetNullable = false;
            properties[1].IsSetNullable = false;

            // Sso is typed List<object>, so each element's contract is chosen from its runtime
            // type when writing, and on reading elements come back as JsonElement values rather
            // than the types that were written.
            JsonPropertyInfoValues<List<object>> info2 = new JsonPropertyInfoValues<List<object>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(SFAccountInformation),
                Converter = null,
                Getter = static obj => ((SFAccountInformation)obj).Sso,
                Setter = static (obj, value) => ((SFAccountInformation)obj).Sso = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Sso",
                JsonPropertyName = "sso",
                AttributeProviderFactory = static () => typeof(SFAccountInformation).GetProperty("Sso", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(List<object>), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[2] = JsonMetadataServices.CreatePropertyInfo<List<object>>(options, info2);
            // Same non-nullable marking as Token and Account: under RespectNullableAnnotations a
            // JSON "sso": null is rejected instead of leaving Sso null.
            properties[2].IsGetNullable = false;
            properties[2].IsSetNullable = false;

            return properties;
        }

        /// <summary>
        /// Fast-path writer used when the caller's options fit this context; it never consults the
        /// property array above, so any key or order change must be made in both places.
        /// </summary>
        private void SFAccountInformationSerializeHandler(Utf8JsonWriter writer, SFAccountInformation? value)
        {
            // A null record becomes a bare JSON null rather than an empty object.
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            // PropName_ values are pre-encoded names, which avoids escaping the key text on every
            // write.
            writer.WritePropertyName(PropName_token);
            // Token and Account go straight to their own type handlers instead of through
            // JsonSerializer, keeping the nested write on the same fast path.
            SFAccountSessionTokenSerializeHandler(writer, value.Token);
            writer.WritePropertyName(PropName_account);
            SFAccountSerializeHandler(writer, value.Account);
            writer.WritePropertyName(PropName_sso);
            // The list goes through JsonSerializer with the ListObject contract, because its
            // elements' types are only known at runtime; for example a list holding a string and
            // an int writes ["x",5].
            JsonSerializer.Serialize(writer, value.Sso, ListObject);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public JsonTypeInfo<SFAccountLinkedCharacter> SFAccountLinkedCharacter
        {
            // First read asks Options for the metadata and stores the cast result in the backing
            // field; later reads return that cached instance, so the cast fails if the options
            // resolve this type to some other contract type.
            get => _SFAccountLinkedCharacter ??= (JsonTypeInfo<SFAccountLinkedCharacter>)Options.GetTypeInfo(typeof(SFAccountLinkedCharacter));
        }

        /// <summary>
        /// Builds the linked-character contract with the same two-way choice as the sign-in record:
        /// a runtime converter if the options have one, otherwise object metadata from the
        /// parameterless constructor.
        /// </summary>
        private JsonTypeInfo<SFAccountLinkedCharacter> Create_SFAccountLinkedCharacter(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<SFAccountLinkedCharacter>(options, out JsonTypeInfo<SFAccountLinkedCharacter> jsonTypeInfo))
            {
                JsonObjectInfoValues<SFAccountLinkedCharacter> objectInfo = new JsonObjectInfoValues<SFAccountLinkedCharacter>
                {
                    ObjectCreator = static () => new SFAccountLinkedCharacter(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => SFAccountLinkedCharacterPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = static () => typeof(SFAccountLinkedCharacter).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, global::System.Array.Empty<global::System.Type>(), null),
                    SerializeHandler = SFAccountLinkedCharacterSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<SFAccountLinkedCharacter>(options, objectInfo);
                // No type-level number rule, so the three int properties follow the options'
                // NumberHandling, for instance reading "3" as 3 only if the options allow strings.
                jsonTypeInfo.NumberHandling = null;
            }

            // Marks this context as the source on both branches, matching the other Create_
            // methods.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        /// <summary>
        /// Describes five properties in the order id, name, server_id, order, connected_since; the
        /// last three use snake_case keys that differ from their CLR names, so reading
        /// {"server_id":3} sets ServerId to 3 while a key "ServerId" would not match unless the
        /// options make names case-insensitive.
        /// </summary>
        private static JsonPropertyInfo[] SFAccountLinkedCharacterPropInit(JsonSerializerOptions options)
        {
            JsonPropertyInfo[] properties = new JsonPropertyInfo[5];

            // Id is a string with non-nullable flags below, so a JSON null for "id" is rejected
            // only when the options respect nullable annotations.
            JsonPropertyInfoValues<string> info0 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(SFAccountLinkedCharacter),
                Converter = null,
                Getter = static obj => ((SFAccountLinkedCharacter)obj).Id,
                Setter = static (obj, value) => ((SFAccountLinkedCharacter)obj).Id = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Id",
                JsonPropertyName = "id",
                AttributeProviderFactory = static () => typeof(SFAccountLinkedCharacter).GetProperty("Id", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[0] = JsonMetadataServices.CreatePropertyInfo<string>(options, info0);
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;

            // Name follows the same string pattern as Id, including the non-nullable marking.
            JsonPropertyInfoValues<string> info1 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(SFAccountLinkedCharacter),
                Converter = null,
                Getter = static obj => ((SFAccountLinkedCharacter)obj).Name,
                Setter = static (obj, value) => ((SFAccountLinkedCharacter)obj).Name = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Name",
                JsonPropertyName = "name",
                AttributeProviderFactory = static () => typeof(SFAccountLinkedCharacter).GetProperty("Name", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[1] = JsonMetadataServices.CreatePropertyInfo<string>(options, info1);
            properties[1].IsGetNullable = false;
            properties[1].IsSetNullable = false;

            // ServerId is an int, so there are no nullable flags to set; a JSON null or a value
            // outside the int range fails conversion when reading.
            JsonPropertyInfoValues<int> info2 = new JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(SFAccountLinkedCharacter),
                Converter = null,
                Getter = static obj => ((SFAccountLinkedCharacter)obj).ServerId,
                Setter = static (obj, value) => ((SFAccountLinkedCharacter)obj).ServerId = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "ServerId",
                JsonPropertyName = "server_id",
                AttributeProviderFactory = static () => typeof(SFAccountLinkedCharacter).GetProperty("ServerId", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[2] = JsonMetadataServices.CreatePropertyInfo<int>(options, info2);

            // Order is another int described the same way, keyed "order".
            JsonPropertyInfoValues<int> info3 = new JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(SFAccountLinkedCharacter),
                Converter = null,
                Getter = static obj => ((SFAccountLinkedCharacter)obj).Order,
                Setter = static (obj, value) => ((SFAccountLinkedCharacter)obj).Order = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Order",
                JsonPropertyName = "order",
                AttributeProviderFactory = static () => typeof(SFAccountLinkedCharacter).GetProperty("Order", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[3] = JsonMetadataServices.CreatePropertyInfo<int>(options, info3);

            // ConnectedSince is stored as an int under "connected_since"; the code attaches no
            // unit to it, so it is read and written as a plain number.
            JsonPropertyInfoValues<int> info4 = new JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(SFAccountLinkedCharacter),
                Converter = null,
                Getter = static obj => ((SFAccountLinkedCharacter)obj).ConnectedSince,
                Setter = static (obj, value) => ((SFAccountLinkedCharacter)obj).ConnectedSince = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "ConnectedSince",
                JsonPropertyName = "connected_since",
                AttributeProviderFactory = static () => typeof(SFAccountLinkedCharacter).GetProperty("ConnectedSince", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[4] = JsonMetadataServices.CreatePropertyInfo<int>(options, info4);

            return properties;
        }

        /// <summary>
        /// Fast-path writer for one character, writing the five keys in the same order as the
        /// property array: an object with Id "a1", Name "Hero", ServerId 3, Order 1 and
        /// ConnectedSince 120 becomes
        /// {"id":"a1","name":"Hero","server_id":3,"order":1,"connected_since":120}.
        /// </summary>
        private void SFAccountLinkedCharacterSerializeHandler(Utf8JsonWriter writer, SFAccountLinkedCharacter? value)
        {
            // A null character is written as JSON null, which keeps a list with null entries
            // writable.
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WriteString(PropName_id, value.Id);
            writer.WriteString(PropName_name, value.Name);
            // The ints go out with WriteNumber, so they are always written as JSON numbers here,
            // regardless of any NumberHandling setting.
            writer.WriteNumber(PropName_server_id, value.ServerId);
            writer.WriteNumber(PropName_order, value.Order);
            writer.WriteNumber(PropName_connected_since, value.ConnectedSince);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public JsonTypeInfo<SFAccountLinkedCharacterData> SFAccountLinkedCharacterData
        {
            // Same lazy caching as the linked-character property: resolved once through Options,
            // then served from the backing field.
            get => _SFAccountLinkedCharacterData ??= (JsonTypeInfo<SFAccountLinkedCharacterData>)Options.GetTypeInfo(typeof(SFAccountLinkedCharacterData));
        }

        /// <summary>
        /// Builds the wrapper contract; its only member is the character list, so reading the
        /// wrapper creates it with the parameterless constructor and then assigns the deserialized
        /// list.
        /// </summary>
        private JsonTypeInfo<SFAccountLinkedCharacterData> Create_SFAccountLinkedCharacterData(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<SFAccountLinkedCharacterData>(options, out JsonTypeInfo<SFAccountLinkedCharacterData> jsonTypeInfo))
            {
                JsonObjectInfoValues<SFAccountLinkedCharacterData> objectInfo = new JsonObjectInfoValues<SFAccountLinkedCharacterData>
                {
                    ObjectCreator = static () => new SFAccountLinkedCharacterData(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => SFAccountLinkedCharacterDataPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = static () => typeof(SFAccountLinkedCharacterData).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, global::System.Array.Empty<global::System.Type>(), null),
                    SerializeHandler = SFAccountLinkedCharacterDataSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<SFAccountLinkedCharacterData>(options, objectInfo);
                // No type-level number rule; the nested characters' ints follow the options'
                // setting.
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        /// <summary>
        /// One property, "characters", holding the list of linked characters; for example
        /// {"characters":[{"id":"a1",…}]} fills Characters with one entry.
        /// </summary>
        private static JsonPropertyInfo[] SFAccountLinkedCharacterDataPropInit(JsonSerializerOptions options)
        {
            JsonPropertyInfo[] properties = new JsonPropertyInfo[1];

            JsonPropertyInfoValues<List<SFAccountLinkedCharacter>> info0 = new JsonPropertyInfoValues<List<SFAccountLinkedCharacter>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(SFAccountLinkedCharacterData),
                Converter = null,
                Getter = static obj => ((SFAccountLinkedCharacterData)obj).Characters,
                Setter = static (obj, value) => ((SFAccountLinkedCharacterData)obj).Characters = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Characters",
                JsonPropertyName = "characters",
                AttributeProviderFactory = static () => typeof(SFAccountLinkedCharacterData).GetProperty("Characters", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(List<SFAccountLinkedCharacter>), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[0] = JsonMetadataServices.CreatePropertyInfo<List<SFAccountLinkedCharacter>>(options, info0);
            // Non-nullable marking: with RespectNullableAnnotations on, "characters": null is
            // rejected instead of leaving the list null.
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;

            return properties;
        }

        /// <summary>
        /// Writes the wrapper as an object with a single "characters" key, handing the list to its
        /// own list handler so elements stay on the fast path.
        /// </summary>
        private void SFAccountLinkedCharacterDataSerializeHandler(Utf8JsonWriter writer, SFAccountLinkedCharacterData? value)
        {
            // A null wrapper becomes JSON null, the same null rule as the other two handlers.
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WritePropertyName(PropName_characters);
            // The list handler takes over the array brackets and elements; this method only
            // supplies the surrounding object and key.
            ListSFAccountLinkedCharacterSerializeHandler(writer, value.Characters);
            writer.WriteEndObject();
        }
    }
}
