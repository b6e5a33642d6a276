using System.Text.Json.Serialization;
using System.Text.Json.Nodes;
using TorleLix.Utilities;
using TorleLix.ServerCommunication.SSO;
using TorleLix.Updater;

namespace TorleLix.Common;

// Source generation context
[JsonSerializable(typeof(Dictionary<string, JsonObject>))]
[JsonSerializable(typeof(Dictionary<string, string>))]
[JsonSerializable(typeof(List<Dictionary<string, string>>))]
[JsonSerializable(typeof(Dictionary<string, JsonArray>))]
[JsonSerializable(typeof(StatusResponse))]
[JsonSerializable(typeof(JsonArray))]
[JsonSerializable(typeof(ErrorReport))]
[JsonSerializable(typeof(MailCredentials))]
[JsonSerializable(typeof(SFAccountLoginResponse))]
[JsonSerializable(typeof(SFAccountClientCharactersResponse))]
[JsonSerializable(typeof(ScrapBookAdviceArgs))]
[JsonSerializable(typeof(List<ScrapBookAdvice>))]
internal partial class SFSerializerContext : JsonSerializerContext { }
