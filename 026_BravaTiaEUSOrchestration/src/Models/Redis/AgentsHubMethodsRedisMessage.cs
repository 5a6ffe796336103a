/*
 * Wraps a hub method call for transport over Redis: a hub message type, a store key, the sending
 * host name, the sending instance identifier and a payload of any type. The constructor records
 * the payload's runtime type in the private DataType property, which the default serializer writes
 * next to the payload. ReadJson later resolves that name, so Data comes back as its concrete type
 * rather than a bare JSON object. Writing never reaches WriteJson because the converter reports
 * CanWrite false.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BravaTia.Shared.DIDependencies;
using BravaTia.Shared.Models.Redis;

namespace BravaTia.EUS.Orchestration.Models.Redis;

[JsonConverter(typeof(AgentsHubMethodsRedisMessageConverter))]
public class AgentsHubMethodsRedisMessage : RedisMessageBase
{
    public HubMessageType HubMessageType { get; }
    public RedisStoreKey Key { get; }
    public string HostName { get; }
    /// <summary>
    /// Typed dynamic so callers can reach the payload's members without a cast; its runtime type is
    /// whatever the constructor was given.
    /// </summary>
    public dynamic Data { get; }

    /// <summary>
    /// Private but marked JsonProperty so the default writer still emits it; ReadJson looks it up
    /// by the literal name DataType, so renaming it breaks reading.
    /// </summary>
    [JsonProperty]
    private Type DataType { get; }

    public AgentsHubMethodsRedisMessage(
        HubMessageType hubMessageType,
        RedisStoreKey key,
        object data,
        Guid identifier,
        string hostName) : base(identifier)
    {
        this.HubMessageType = hubMessageType;
        this.Key = key;
        this.HostName = hostName;
        this.Data = data;
        // A null data argument throws here, since GetType is called on it.
        this.DataType = this.Data.GetType();
    }

    public override string ToString() =>
        string.Format("[[HubMessageType: {0}], [Key: {1}], [HostName: {2}], [EusInstanceIdentifier: {3}], [Data: {4}], [DataType: {5}]]",
            this.HubMessageType,
            this.Key,
            this.HostName,
            this.EusInstanceIdentifier,
            this.Data,
            this.DataType);

    public static AgentsHubMethodsRedisMessage Deserialize(string json) => JsonConvert.DeserializeObject<AgentsHubMethodsRedisMessage>(json)!;
}

internal class AgentsHubMethodsRedisMessageConverter : JsonConverter
{
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => JToken.FromObject(value).WriteTo(writer);

    public override object? ReadJson(
        JsonReader reader,
        Type objectType,
        object? existingValue,
        JsonSerializer serializer)
    {
        var jObject = JObject.Load(reader);

        var dataTypeToken = jObject.SelectToken("DataType");
        var hubMsgTypeToken = jObject.SelectToken(nameof(AgentsHubMethodsRedisMessage.HubMessageType));
        var keyToken = jObject.SelectToken(nameof(AgentsHubMethodsRedisMessage.Key));
        var hostNameToken = jObject.SelectToken(nameof(AgentsHubMethodsRedisMessage.HostName));
        var dataToken = jObject.SelectToken(nameof(AgentsHubMethodsRedisMessage.Data));
        var eusIdentifierToken = jObject.SelectToken(nameof(AgentsHubMethodsRedisMessage.EusInstanceIdentifier));

        // A missing DataType, hub message type, key, data or identifier token throws
        // NullReferenceException; missing tokens print as empty text in its message.
        if (new[] { dataTypeToken, hubMsgTypeToken, keyToken, dataToken, eusIdentifierToken }.Any(t => t == null))
        {
            throw new NullReferenceException(
                $"{nameof(AgentsHubMethodsRedisMessageConverter)}::{nameof(ReadJson)}: " +
                $"None of the {nameof(AgentsHubMethodsRedisMessage)} properties can be null. " +
                $"DataType:{dataTypeToken}, " +
                $"{nameof(AgentsHubMethodsRedisMessage.HubMessageType)}:{hubMsgTypeToken}, " +
                $"{nameof(AgentsHubMethodsRedisMessage.Key)}: {keyToken}, " +
                $"{nameof(AgentsHubMethodsRedisMessage.Data)}: {dataToken}");
        }

        string typeName = dataTypeToken!.Value<string>()!;
        var dataType = Type.GetType(typeName)!;

        var dataObject = dataToken!.ToObject(dataType)!;

        // The enum is cast from its stored integer without a range check, the key is rebuilt by
        // reparsing the key token's JSON text, and the identifier string must be in a Guid format.
        return new AgentsHubMethodsRedisMessage(
            (HubMessageType)hubMsgTypeToken!.Value<int>(),
            JsonConvert.DeserializeObject<RedisStoreKey>(keyToken!.ToString())!,
            dataObject,
            new Guid(eusIdentifierToken!.Value<string>()!),
            hostNameToken!.Value<string>()!);
    }

    public override bool CanWrite => false;

    public override bool CanConvert(Type objectType) => true;
}
