/*
 * Carries a push notification payload through Redis with a message type, a store key and the
 * sending instance identifier. Deserialize reads a RedisValue as JSON through the converter named
 * in the attribute. The payload has a fixed type, so no type name is stored alongside it.
 */
using Newtonsoft.Json;
using BravaTia.Shared.Models.Notifications;
using BravaTia.Shared.Models.Redis;
using StackExchange.Redis;

namespace BravaTia.EUS.Orchestration.Models.Redis;

[JsonConverter(typeof(SocketNotificationRedisMessageConverter))]
public class SocketNotificationRedisMessage : RedisMessageBase
{
    public SocketNotificationRedisMessageType MessageType { get; }
    public PushNotificationPayload NotificationPayload { get; }
    public RedisStoreKey Key { get; }

    public SocketNotificationRedisMessage(
        SocketNotificationRedisMessageType messageType,
        PushNotificationPayload payload,
        RedisStoreKey key,
        Guid identifier) : base(identifier)
    {
        this.MessageType = messageType;
        this.NotificationPayload = payload;
        this.Key = key;
    }

    /// <summary>
    /// The payload appears through its own ToString, so the text depends on
    /// PushNotificationPayload.
    /// </summary>
    public override string ToString() =>
        $"[[MessageType: {MessageType}], [Key: {Key}], [EusInstanceIdentifier: {EusInstanceIdentifier}], " +
        $"[NotificationPayload: {NotificationPayload}]]";

    public static SocketNotificationRedisMessage Deserialize(RedisValue value) => JsonConvert.DeserializeObject<SocketNotificationRedisMessage>(value!)!;
}
