/*
 * Redis key kinds; SocketNotifications aliases SocketNotification (3), so PushSubscription is 4.
 */
namespace BravaTia.Shared.Models.Redis;

public enum RedisStoreKeyType
{
    Agent,
    LogWindow,
    PersonalDashboardAgentActions,
    SocketNotification,
    SocketNotifications = SocketNotification,
    PushSubscription
}
