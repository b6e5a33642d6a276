using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TorleLix.Common;

[JsonSerializable(typeof(Dictionary<string, System.Text.Json.Nodes.JsonObject>))]
[JsonSerializable(typeof(Dictionary<string, string>))]
[JsonSerializable(typeof(List<Dictionary<string, string>>))]
[JsonSerializable(typeof(Dictionary<string, System.Text.Json.Nodes.JsonArray>))]
[JsonSerializable(typeof(TorleLix.Updater.StatusResponse))]
[JsonSerializable(typeof(System.Text.Json.Nodes.JsonArray))]
[JsonSerializable(typeof(TorleLix.Updater.ErrorReport))]
[JsonSerializable(typeof(TorleLix.Utilities.MailCredentials))]
[JsonSerializable(typeof(TorleLix.ServerCommunication.SSO.SFAccountLoginResponse))]
[JsonSerializable(typeof(TorleLix.ServerCommunication.SSO.SFAccountClientCharactersResponse))]
[JsonSerializable(typeof(TorleLix.Updater.ScrapBookAdviceArgs))]
[JsonSerializable(typeof(List<TorleLix.Updater.ScrapBookAdvice>))]
internal partial class SFSerializerContext : JsonSerializerContext
{
}
