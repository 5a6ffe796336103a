/*
 * Carries a log window update through Redis: a message type, a store key, the sending instance
 * identifier and a payload whose concrete type is captured at construction in the private DataType
 * property. Deserialize accepts a RedisValue and hands its text to ReadJson, which resolves the
 * stored type name to rebuild Data as that type. Writing falls back to the default serializer
 * because CanWrite is false.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StackExchange.Redis;

namespace BravaTia.EUS.Orchestration.Models.Redis;

[JsonConverter(typeof(LogWindowRedisMessageConverter))]
public class LogWindowRedisMessage : RedisMessageBase
{
    public LogWindowRedisMessageType MessageType { get; }
    public BravaTia.Shared.Models.Redis.RedisStoreKey Key { get; }
    public dynamic Data { get; }

    [JsonProperty]
    private Type DataType { get; }

    public LogWindowRedisMessage(
        LogWindowRedisMessageType messageType,
        BravaTia.Shared.Models.Redis.RedisStoreKey redisStoreKey,
        object data,
        Guid eusInstanceIdentifier) : base(eusInstanceIdentifier)
    {
        this.MessageType = messageType;
        this.Key = redisStoreKey;
        this.Data = data;
        // Recording the runtime type is what lets ReadJson restore Data as its original class; a
        // null data argument throws here.
        this.DataType = this.Data.GetType();
    }

    public override string ToString() =>
        string.Format("[[MessageType: {0}], [Key: {1}], [EusInstanceIdentifier: {2}], [Data: {3}], [DataType: {4}]]",
            this.MessageType,
            this.Key,
            this.EusInstanceIdentifier,
            this.Data,
            this.DataType);

    public static LogWindowRedisMessage Deserialize(RedisValue value) => JsonConvert.DeserializeObject<LogWindowRedisMessage>(value!)!;
}

internal class LogWindowRedisMessageConverter : JsonConverter
{
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => JToken.FromObject(value).WriteTo(writer);

    public override object? ReadJson(
        JsonReader reader,
        Type objectType,
        object? existingValue,
        JsonSerializer serializer)
    {
        var jObject = JObject.Load(reader);

        var messageTypeToken = jObject.SelectToken(nameof(LogWindowRedisMessage.MessageType));
        var keyToken = jObject.SelectToken(nameof(LogWindowRedisMessage.Key));
        var dataToken = jObject.SelectToken(nameof(LogWindowRedisMessage.Data));
        var dataTypeToken = jObject.SelectToken("DataType");
        var eusIdentifierToken = jObject.SelectToken(nameof(LogWindowRedisMessage.EusInstanceIdentifier));

        // All five tokens are required; the exception message shows only the MessageType, Key and
        // Data tokens, with missing ones printed as empty.
        if (new[] { messageTypeToken, keyToken, dataToken, dataTypeToken, eusIdentifierToken }.Any(t => t == null))
        {
            throw new NullReferenceException(
                $"{nameof(LogWindowRedisMessageConverter)}::{nameof(ReadJson)}: " +
                $"None of the {nameof(LogWindowRedisMessage)} properties can be null. " +
                $"{nameof(LogWindowRedisMessage.MessageType)}:{messageTypeToken}, " +
                $"{nameof(LogWindowRedisMessage.Key)}: {keyToken}, " +
                $"{nameof(LogWindowRedisMessage.Data)}: {dataToken}");
        }

        string typeName = dataTypeToken!.Value<string>()!;
        var dataType = Type.GetType(typeName)!;
        // ToObject converts the payload token into the resolved type, so an object payload becomes
        // that class again instead of staying a JObject.
        var dataObject = dataToken!.ToObject(dataType)!;

        // Unlike the hub message, the key is converted straight from its token with ToObject; the
        // identifier string must parse as a Guid.
        return new LogWindowRedisMessage(
            (LogWindowRedisMessageType)messageTypeToken!.Value<int>(),
            keyToken!.ToObject<BravaTia.Shared.Models.Redis.RedisStoreKey>()!,
            dataObject,
            new Guid(eusIdentifierToken!.Value<string>()!));
    }

    public override bool CanWrite => false;

    public override bool CanConvert(Type objectType) => true;
}
