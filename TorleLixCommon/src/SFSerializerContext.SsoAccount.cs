using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using TorleLix.ServerCommunication.SSO;
using TorleLix.Updater;
using TorleLix.Utilities;

namespace TorleLix.Common;

[JsonSerializable(typeof(Dictionary<string, System.Text.Json.Nodes.JsonObject>))]
[JsonSerializable(typeof(Dictionary<string, string>))]
[JsonSerializable(typeof(List<Dictionary<string, string>>))]
[JsonSerializable(typeof(Dictionary<string, System.Text.Json.Nodes.JsonArray>))]
[JsonSerializable(typeof(StatusResponse))]
[JsonSerializable(typeof(System.Text.Json.Nodes.JsonArray))]
[JsonSerializable(typeof(ErrorReport))]
[JsonSerializable(typeof(MailCredentials))]
[JsonSerializable(typeof(SFAccountLoginResponse))]
[JsonSerializable(typeof(SFAccountClientCharactersResponse))]
[JsonSerializable(typeof(ScrapBookAdviceArgs))]
[JsonSerializable(typeof(List<ScrapBookAdvice>))]
[GeneratedCode("System.Text.Json.SourceGeneration", "9.0.12.36511")]
internal partial class SFSerializerContext : JsonSerializerContext, System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
{
    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::TorleLix.ServerCommunication.SSO.SFAccountLinkedCharacter>? _SFAccountLinkedCharacter;

    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::TorleLix.ServerCommunication.SSO.SFAccountLinkedCharacterData>? _SFAccountLinkedCharacterData;

    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool>? _Boolean;
    public System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool> Boolean
    {
        get => _Boolean ??= (System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool>)Options.GetTypeInfo(typeof(bool));
    }

    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool> Create_Boolean(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<bool>(options, out System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool> jsonTypeInfo))
        {
            jsonTypeInfo = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<bool>(options, System.Text.Json.Serialization.Metadata.JsonMetadataServices.BooleanConverter);
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::TorleLix.ServerCommunication.SSO.SFAccount>? _SFAccount;
    public System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::TorleLix.ServerCommunication.SSO.SFAccount> SFAccount
    {
        get => _SFAccount ??= (System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::TorleLix.ServerCommunication.SSO.SFAccount>)Options.GetTypeInfo(typeof(global::TorleLix.ServerCommunication.SSO.SFAccount));
    }

    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::TorleLix.ServerCommunication.SSO.SFAccount> Create_SFAccount(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::TorleLix.ServerCommunication.SSO.SFAccount>(options, out System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::TorleLix.ServerCommunication.SSO.SFAccount> jsonTypeInfo))
        {
            System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::TorleLix.ServerCommunication.SSO.SFAccount> objectInfo = new System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::TorleLix.ServerCommunication.SSO.SFAccount>
            {
                ObjectCreator = () => new global::TorleLix.ServerCommunication.SSO.SFAccount(),
                ObjectWithParameterizedConstructorCreator = null,
                PropertyMetadataInitializer = (_) => SFAccountPropInit(options),
                ConstructorParameterMetadataInitializer = null,
                ConstructorAttributeProviderFactory = () => typeof(global::TorleLix.ServerCommunication.SSO.SFAccount).GetConstructor(InstanceMemberBindingFlags, binder: null, [], null),
                SerializeHandler = SFAccountSerializeHandler
            };

            jsonTypeInfo = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::TorleLix.ServerCommunication.SSO.SFAccount>(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    private static System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] SFAccountPropInit(JsonSerializerOptions options)
    {
        var properties = new System.Text.Json.Serialization.Metadata.JsonPropertyInfo[5];

        var info0 = new System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::TorleLix.ServerCommunication.SSO.SFAccount),
            Converter = null,
            Getter = static obj => ((global::TorleLix.ServerCommunication.SSO.SFAccount)obj).Uuid,
            Setter = static (obj, value) => ((global::TorleLix.ServerCommunication.SSO.SFAccount)obj).Uuid = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Uuid",
            JsonPropertyName = "uuid",
            AttributeProviderFactory = static () => typeof(global::TorleLix.ServerCommunication.SSO.SFAccount).GetProperty("Uuid", InstanceMemberBindingFlags, binder: null, returnType: typeof(string), [], null),
        };
        properties[0] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info0);
        properties[0].IsGetNullable = false;
        properties[0].IsSetNullable = false;

        var info1 = new System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::TorleLix.ServerCommunication.SSO.SFAccount),
            Converter = null,
            Getter = static obj => ((global::TorleLix.ServerCommunication.SSO.SFAccount)obj).Username,
            Setter = static (obj, value) => ((global::TorleLix.ServerCommunication.SSO.SFAccount)obj).Username = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Username",
            JsonPropertyName = "username",
            AttributeProviderFactory = static () => typeof(global::TorleLix.ServerCommunication.SSO.SFAccount).GetProperty("Username", InstanceMemberBindingFlags, binder: null, returnType: typeof(string), [], null),
        };
        properties[1] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info1);
        properties[1].IsGetNullable = false;
        properties[1].IsSetNullable = false;

        var info2 = new System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::TorleLix.ServerCommunication.SSO.SFAccount),
            Converter = null,
            Getter = static obj => ((global::TorleLix.ServerCommunication.SSO.SFAccount)obj).Email,
            Setter = static (obj, value) => ((global::TorleLix.ServerCommunication.SSO.SFAccount)obj).Email = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Email",
            JsonPropertyName = "email",
            AttributeProviderFactory = static () => typeof(global::TorleLix.ServerCommunication.SSO.SFAccount).GetProperty("Email", InstanceMemberBindingFlags, binder: null, returnType: typeof(string), [], null),
        };
        properties[2] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info2);
        properties[2].IsGetNullable = false;
        properties[2].IsSetNullable = false;

        var info3 = new System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::TorleLix.ServerCommunication.SSO.SFAccount),
            Converter = null,
            Getter = static obj => ((global::TorleLix.ServerCommunication.SSO.SFAccount)obj).Confirmed,
            Setter = static (obj, value) => ((global::TorleLix.ServerCommunication.SSO.SFAccount)obj).Confirmed = value,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Confirmed",
            JsonPropertyName = "confirmed",
            AttributeProviderFactory = static () => typeof(global::TorleLix.ServerCommunication.SSO.SFAccount).GetProperty("Confirmed", InstanceMemberBindingFlags, binder: null, returnType: typeof(bool), [], null),
        };
        properties[3] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, info3);

        var info4 = new System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::TorleLix.ServerCommunication.SSO.SFAccount),
            Converter = null,
            Getter = static obj => ((global::TorleLix.ServerCommunication.SSO.SFAccount)obj).CredentialLogin,
            Setter = static (obj, value) => ((global::TorleLix.ServerCommunication.SSO.SFAccount)obj).CredentialLogin = value,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "CredentialLogin",
            JsonPropertyName = "credential_login",
            AttributeProviderFactory = static () => typeof(global::TorleLix.ServerCommunication.SSO.SFAccount).GetProperty("CredentialLogin", InstanceMemberBindingFlags, binder: null, returnType: typeof(bool), [], null),
        };
        properties[4] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, info4);

        return properties;
    }

    private void SFAccountSerializeHandler(System.Text.Json.Utf8JsonWriter writer, global::TorleLix.ServerCommunication.SSO.SFAccount? value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();
        writer.WriteString(PropName_uuid, (string)value.Uuid);
        writer.WriteString(PropName_username, (string)value.Username);
        writer.WriteString(PropName_email, (string)value.Email);
        writer.WriteBoolean(PropName_confirmed, value.Confirmed);
        writer.WriteBoolean(PropName_credential_login, value.CredentialLogin);
        writer.WriteEndObject();
    }

    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::TorleLix.ServerCommunication.SSO.SFAccountClientCharactersResponse>? _SFAccountClientCharactersResponse;
    public System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::TorleLix.ServerCommunication.SSO.SFAccountClientCharactersResponse> SFAccountClientCharactersResponse
    {
        get => _SFAccountClientCharactersResponse ??= (System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::TorleLix.ServerCommunication.SSO.SFAccountClientCharactersResponse>)Options.GetTypeInfo(typeof(global::TorleLix.ServerCommunication.SSO.SFAccountClientCharactersResponse));
    }

    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::TorleLix.ServerCommunication.SSO.SFAccountClientCharactersResponse> Create_SFAccountClientCharactersResponse(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::TorleLix.ServerCommunication.SSO.SFAccountClientCharactersResponse>(options, out System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::TorleLix.ServerCommunication.SSO.SFAccountClientCharactersResponse> jsonTypeInfo))
        {
            System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::TorleLix.ServerCommunication.SSO.SFAccountClientCharactersResponse> objectInfo = new System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::TorleLix.ServerCommunication.SSO.SFAccountClientCharactersResponse>
            {
                ObjectCreator = () => new global::TorleLix.ServerCommunication.SSO.SFAccountClientCharactersResponse(),
                ObjectWithParameterizedConstructorCreator = null,
                PropertyMetadataInitializer = (_) => SFAccountClientCharactersResponsePropInit(options),
                ConstructorParameterMetadataInitializer = null,
                ConstructorAttributeProviderFactory = () => typeof(global::TorleLix.ServerCommunication.SSO.SFAccountClientCharactersResponse).GetConstructor(InstanceMemberBindingFlags, binder: null, [], null),
                SerializeHandler = SFAccountClientCharactersResponseSerializeHandler
            };

            jsonTypeInfo = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::TorleLix.ServerCommunication.SSO.SFAccountClientCharactersResponse>(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    private static System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] SFAccountClientCharactersResponsePropInit(JsonSerializerOptions options)
    {
        var properties = new System.Text.Json.Serialization.Metadata.JsonPropertyInfo[4];

        var info0 = new System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::TorleLix.ServerCommunication.SSO.SFAccountClientCharactersResponse),
            Converter = null,
            Getter = static obj => ((global::TorleLix.ServerCommunication.SSO.SFAccountClientCharactersResponse)obj).Success,
            Setter = static (obj, value) => ((global::TorleLix.ServerCommunication.SSO.SFAccountClientCharactersResponse)obj).Success = value,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Success",
            JsonPropertyName = "success",
            AttributeProviderFactory = static () => typeof(global::TorleLix.ServerCommunication.SSO.SFAccountClientCharactersResponse).GetProperty("Success", InstanceMemberBindingFlags, binder: null, returnType: typeof(bool), [], null),
        };
        properties[0] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, info0);

        var info1 = new System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::TorleLix.ServerCommunication.SSO.SFAccountClientCharactersResponse),
            Converter = null,
            Getter = static obj => ((global::TorleLix.ServerCommunication.SSO.SFAccountClientCharactersResponse)obj).Status,
            Setter = static (obj, value) => ((global::TorleLix.ServerCommunication.SSO.SFAccountClientCharactersResponse)obj).Status = value,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Status",
            JsonPropertyName = "status",
            AttributeProviderFactory = static () => typeof(global::TorleLix.ServerCommunication.SSO.SFAccountClientCharactersResponse).GetProperty("Status", InstanceMemberBindingFlags, binder: null, returnType: typeof(int), [], null),
        };
        properties[1] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<int>(options, info1);

        var info2 = new System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::TorleLix.ServerCommunication.SSO.SFAccountClientCharactersResponse),
            Converter = null,
            Getter = static obj => ((global::TorleLix.ServerCommunication.SSO.SFAccountClientCharactersResponse)obj).UserId,
            Setter = static (obj, value) => ((global::TorleLix.ServerCommunication.SSO.SFAccountClientCharactersResponse)obj).UserId = value,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "UserId",
            JsonPropertyName = "user_id",
            AttributeProviderFactory = static () => typeof(global::TorleLix.ServerCommunication.SSO.SFAccountClientCharactersResponse).GetProperty("UserId", InstanceMemberBindingFlags, binder: null, returnType: typeof(int), [], null),
        };
        properties[2] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<int>(options, info2);

        var info3 = new System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::TorleLix.ServerCommunication.SSO.SFAccountLinkedCharacterData>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::TorleLix.ServerCommunication.SSO.SFAccountClientCharactersResponse),
            Converter = null,
            Getter = static obj => ((global::TorleLix.ServerCommunication.SSO.SFAccountClientCharactersResponse)obj).Data,
            Setter = static (obj, value) => ((global::TorleLix.ServerCommunication.SSO.SFAccountClientCharactersResponse)obj).Data = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Data",
            JsonPropertyName = "data",
            AttributeProviderFactory = static () => typeof(global::TorleLix.ServerCommunication.SSO.SFAccountClientCharactersResponse).GetProperty("Data", InstanceMemberBindingFlags, binder: null, returnType: typeof(global::TorleLix.ServerCommunication.SSO.SFAccountLinkedCharacterData), [], null),
        };
        properties[3] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::TorleLix.ServerCommunication.SSO.SFAccountLinkedCharacterData>(options, info3);
        properties[3].IsGetNullable = false;
        properties[3].IsSetNullable = false;

        return properties;
    }

    private void SFAccountClientCharactersResponseSerializeHandler(System.Text.Json.Utf8JsonWriter writer, global::TorleLix.ServerCommunication.SSO.SFAccountClientCharactersResponse? value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();
        writer.WriteBoolean(PropName_success, value.Success);
        writer.WriteNumber(PropName_status, value.Status);
        writer.WriteNumber(PropName_user_id, value.UserId);
        writer.WritePropertyName(PropName_data);
        SFAccountLinkedCharacterDataSerializeHandler(writer, value.Data);
        writer.WriteEndObject();
    }

    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::TorleLix.ServerCommunication.SSO.SFAccountInformation>? _SFAccountInformation;
    public System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::TorleLix.ServerCommunication.SSO.SFAccountInformation> SFAccountInformation
    {
        get => _SFAccountInformation ??= (System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::TorleLix.ServerCommunication.SSO.SFAccountInformation>)Options.GetTypeInfo(typeof(global::TorleLix.ServerCommunication.SSO.SFAccountInformation));
    }

    private const System.Reflection.BindingFlags InstanceMemberBindingFlags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;

    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::TorleLix.ServerCommunication.SSO.SFAccountLoginError>? _SFAccountLoginError;

    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::TorleLix.ServerCommunication.SSO.SFAccountLoginResponse>? _SFAccountLoginResponse;

    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::TorleLix.ServerCommunication.SSO.SFAccountSessionToken>? _SFAccountSessionToken;

    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::TorleLix.Updater.ErrorReport>? _ErrorReport;

    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::TorleLix.Updater.ScrapBookAdvice>? _ScrapBookAdvice;

    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::TorleLix.Updater.ScrapBookAdviceArgs>? _ScrapBookAdviceArgs;

    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::TorleLix.Updater.StatusResponse>? _StatusResponse;

    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::TorleLix.Utilities.MailCredentials>? _MailCredentials;

    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.Dictionary<string, global::System.Text.Json.Nodes.JsonArray>>? _DictionaryStringJsonArray;

    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.Dictionary<string, global::System.Text.Json.Nodes.JsonObject>>? _DictionaryStringJsonObject;

    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.Dictionary<string, string>>? _DictionaryStringString;

    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<global::TorleLix.ServerCommunication.SSO.SFAccountLinkedCharacter>>? _ListSFAccountLinkedCharacter;

    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<global::TorleLix.Updater.ScrapBookAdvice>>? _ListScrapBookAdvice;

    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<global::System.Collections.Generic.Dictionary<string, string>>>? _ListDictionaryStringString;

    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<object>>? _ListObject;

    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Text.Json.Nodes.JsonArray>? _JsonArray;

    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Text.Json.Nodes.JsonObject>? _JsonObject;

    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<int>? _Int32;

    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<long>? _Int64;

    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<object>? _Object;

    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<string>? _String;
}
