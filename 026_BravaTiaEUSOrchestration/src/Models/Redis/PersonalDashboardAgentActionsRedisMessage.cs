/*
 * Carries a personal dashboard agent action through Redis: a message type, a store key, the
 * sending instance identifier and a payload of any type. Because the payload is untyped, the
 * constructor stores its runtime type in DataType, and ReadJson reads that name back to
 * deserialize Data into the same class. Deserialize takes a RedisValue; output uses the default
 * serializer since CanWrite is false.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BravaTia.Shared.Models.Redis;
using StackExchange.Redis;

namespace BravaTia.EUS.Orchestration.Models.Redis;

[JsonConverter(typeof(PersonalDashboardAgentActionsRedisMessageConverter))]
public class PersonalDashboardAgentActionsRedisMessage : RedisMessageBase
{
    public PersonalDashboardAgentActionsRedisMessageType MessageType { get; }
    public RedisStoreKey Key { get; }
    /// <summary>
    /// Dynamic, so members of the payload are bound at run time; a member the concrete type lacks
    /// fails only when it is used.
    /// </summary>
    public dynamic Data { get; }

    /// <summary>
    /// Serialized despite being private because of JsonProperty; the reader expects it under the
    /// exact name DataType.
    /// </summary>
    [JsonProperty]
    private Type DataType { get; }

    public PersonalDashboardAgentActionsRedisMessage(
        PersonalDashboardAgentActionsRedisMessageType messageType, 
        RedisStoreKey redisStoreKey, 
        object data, 
        Guid eusInstanceIdentifier) : base(eusInstanceIdentifier)
    {
        this.MessageType = messageType;
        this.Key = redisStoreKey;
        this.Data = data;
        // GetType on a null data argument throws, so every message carries a payload.
        this.DataType = this.Data.GetType();
    }

    public override string ToString() =>
        String.Format("[[MessageType: {0}], [Key: {1}], [EusInstanceIdentifier: {2}], [Data: {3}], [DataType: {4}]]",
            this.MessageType,
            this.Key,
            this.EusInstanceIdentifier,
            this.Data,
            this.DataType);

    public static PersonalDashboardAgentActionsRedisMessage Deserialize(RedisValue value) => JsonConvert.DeserializeObject<PersonalDashboardAgentActionsRedisMessage>(value!)!;
}

internal class PersonalDashboardAgentActionsRedisMessageConverter : JsonConverter
{
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => JToken.FromObject(value).WriteTo(writer);

    public override object? ReadJson(
        JsonReader reader,
        Type objectType,
        object? existingValue,
        JsonSerializer serializer)
    {
        var jObject = JObject.Load(reader);

        var messageTypeToken = jObject.SelectToken(nameof(PersonalDashboardAgentActionsRedisMessage.MessageType));
        var keyToken = jObject.SelectToken(nameof(PersonalDashboardAgentActionsRedisMessage.Key));
        var dataToken = jObject.SelectToken(nameof(PersonalDashboardAgentActionsRedisMessage.Data));
        var dataTypeToken = jObject.SelectToken("DataType");
        var eusIdentifierToken = jObject.SelectToken(nameof(PersonalDashboardAgentActionsRedisMessage.EusInstanceIdentifier));

        // Any absent token among the five throws NullReferenceException before conversion starts,
        // so no partly built message is returned.
        if (new[] { messageTypeToken, keyToken, dataToken, dataTypeToken, eusIdentifierToken }.Any(t => t == null))
        {
            throw new NullReferenceException(
                $"{nameof(PersonalDashboardAgentActionsRedisMessageConverter)}::{nameof(ReadJson)}: " +
                $"None of the {nameof(PersonalDashboardAgentActionsRedisMessage)} properties can be null. " +
                $"{nameof(PersonalDashboardAgentActionsRedisMessage.MessageType)}:{messageTypeToken}, " +
                $"{nameof(PersonalDashboardAgentActionsRedisMessage.Key)}: {keyToken}, " +
                $"{nameof(PersonalDashboardAgentActionsRedisMessage.Data)}: {dataToken}");
        }

        // Type.GetType returns null rather than throwing for a name it cannot resolve.
        string typeName = dataTypeToken!.Value<string>()!;
        var dataType = Type.GetType(typeName)!;
        var dataObject = dataToken!.ToObject(dataType)!;

        // The integer message type is cast to the enum without validation, so an unknown number
        // still yields an enum value.
        return new PersonalDashboardAgentActionsRedisMessage(
            (PersonalDashboardAgentActionsRedisMessageType)messageTypeToken!.Value<int>(),
            keyToken!.ToObject<RedisStoreKey>()!,
            dataObject,
            new Guid(eusIdentifierToken!.Value<string>()!));
    }

    public override bool CanWrite => false;

    public override bool CanConvert(Type objectType) => true;
}
