/*
 * Extends the generic hub connection options with a Redis message type for three channels: log
 * window, personal dashboard agent actions and socket notifications. Each passes
 * HubMessageType.Client to the base constructor, so these options always address clients rather
 * than other hub targets.
 */
using BravaTia.EUS.Orchestration.Models.Redis;
using BravaTia.Shared.DIDependencies;
using BravaTia.Shared.Models.Notifications;
using StackExchange.Redis;

namespace BravaTia.EUS.Orchestration.Models.SignalR;

/// <summary>
/// The generic data argument is forwarded unchanged; only the message type is added here.
/// </summary>
public class LogWindowHubGetConnectionOptions<T>(
    string noConnectionExceptionMessage,
    LogWindowRedisMessageType messageType,
    T data,
    string username,
    string customerId,
    bool shouldThrowException)
    : HubGetConnectionOptions<T>(
        noConnectionExceptionMessage,
        data,
        HubMessageType.Client,
        username,
        customerId,
        shouldThrowException)
{
    public LogWindowRedisMessageType MessageType { get; } = messageType;
}

public class PersonalDashboardAgentActionsHubGetConnectionOptions<T>(
    string noConnectionExceptionMessage,
    PersonalDashboardAgentActionsRedisMessageType messageType,
    T data,
    string username,
    string customerId,
    bool shouldThrowException)
    : HubGetConnectionOptions<T>(
        noConnectionExceptionMessage,
        data,
        HubMessageType.Client,
        username,
        customerId,
        shouldThrowException)
{
    public PersonalDashboardAgentActionsRedisMessageType MessageType { get; } = messageType;
}

/// <summary>
/// Fixed to PushNotificationPayload data, this passes an empty no-connection message and leaves
/// shouldThrowException to whatever the base constructor uses when it is not given.
/// </summary>
public class SocketNotificationsHubGetConnectionOptions(
    SocketNotificationRedisMessageType messageType,
    PushNotificationPayload data,
    string username,
    string customerId)
    : HubGetConnectionOptions<PushNotificationPayload>(
        noConnectionExceptionMessage: "",
        data,
        HubMessageType.Client,
        username,
        customerId)
{
    public SocketNotificationRedisMessageType MessageType { get; } = messageType;
}
