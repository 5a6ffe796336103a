/*
 * Builds a SocketNotificationRedisMessage from JSON by reading four named properties and passing
 * them to its constructor. Writing falls back to Newtonsoft's default serialization because
 * CanWrite is false.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BravaTia.Shared.Models.Notifications;
using BravaTia.Shared.Models.Redis;

namespace BravaTia.EUS.Orchestration.Models.Redis;

internal class SocketNotificationRedisMessageConverter : JsonConverter
{
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        JToken token = JToken.FromObject(value);
        token.WriteTo(writer);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        JObject jsonObject = JObject.Load(reader);
        // SelectToken returns null only when a property is absent. An explicit JSON null gives a
        // null-typed token, which passes the check below.
        JToken messageTypeToken = jsonObject.SelectToken(nameof(SocketNotificationRedisMessage.MessageType));
        JToken keyToken = jsonObject.SelectToken(nameof(SocketNotificationRedisMessage.Key));
        JToken notificationPayloadToken = jsonObject.SelectToken(nameof(SocketNotificationRedisMessage.NotificationPayload));
        JToken eusInstanceIdentifier = jsonObject.SelectToken(nameof(SocketNotificationRedisMessage.EusInstanceIdentifier));

        if (new[] { messageTypeToken, keyToken, notificationPayloadToken, eusInstanceIdentifier }.Any(t => t == null))
        {
            throw new NullReferenceException($"{nameof(AgentsHubMethodsRedisMessageConverter)}::ReadJson: None of the {nameof(AgentsHubMethodsRedisMessage)} " +
                                             $"properties can be null. "
                                             + $"MessageType:{messageTypeToken}, Key: {keyToken}, NotificationPayload: {notificationPayloadToken}");
        }

        // MessageType is read as an integer and cast to the enum, so 1 yields
        // SendSocketNotification. EusInstanceIdentifier must be a Guid string, or Guid.Parse
        // throws.
        return new SocketNotificationRedisMessage(
            (SocketNotificationRedisMessageType)messageTypeToken.Value<int>(),
            notificationPayloadToken.ToObject<PushNotificationPayload>(),
            keyToken.ToObject<RedisStoreKey>(),
            Guid.Parse(eusInstanceIdentifier.Value<string>()!));
    }

    /// <summary>
    /// With this false, Newtonsoft skips WriteJson and serializes messages by default.
    /// </summary>
    public override bool CanWrite => false;

    public override bool CanConvert(Type objectType)
    {
        // Accepts every type, so the converter claims whatever type it is asked about.
        return true;
    }
}
