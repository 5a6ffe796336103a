/*
 * Kinds of socket-notification Redis message; SendNotification is an alias of
 * SendSocketNotification.
 */
namespace BravaTia.EUS.Orchestration.Models.Redis;

public enum SocketNotificationRedisMessageType
{
    Remove,
    SendSocketNotification,
    /// <summary>
    /// Shares the value 1, so parsing either name gives the same member.
    /// </summary>
    SendNotification = SendSocketNotification
}
