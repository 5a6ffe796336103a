/*
 * Flags naming the program area a log entry comes from, so areas can be combined with bitwise
 * operators.
 */
using System;

namespace BravaTia.Shared.DIDependencies.Logging;

[Flags]
public enum FunctionalPart
{
    None = 0,
    ServerCommunication = 1 << 0,
    AgentsHub = 1 << 1,    
    Controllers = 1 << 2,
    Services = 1 << 3,
    ProjectManager = 1 << 4,
    PushController = 1 << 5,
    ArcGisManager = 1 << 6,
    SocketNotificationsHub = 1 << 7,
    LogWindowHub = 1 << 8,
    PersonalDashboardAgentActionsHub = 1 << 9,
    PushNotifications = 1 << 10,
    Startup = 1 << 11,
    RedisStorage = 1 << 12,
    RedisSubscriptionService = 1 << 13,
    RedisProcessPublisher = 1 << 14,
    LogWindowHubConnectionManager = 1 << 15,
    LogsManager = 1 << 16,
    DashboardService = 1 << 17,
    /// <summary>
    /// From here on no member has an explicit value, so each is one more than the member before:
    /// SignalR is 131073 (1 &lt;&lt; 17 plus one), General 131074, and so on.
    /// </summary>
    SignalR,
    General,
    ENUM,
    Orchestration,
    Diagnostics,
    AdministrationApp,
    WebPush,
    WebUi,
    Configuration,
    Host,
    AgentsBL,
    PushNotificationPushSubscribe,
    PushNotification,
    ServerCommunicator,
    AuthenticationProvider,
    Redis,
    ProjectsBL,
    ConfigurationService,
    Services_WorkstationService,
    WebApi,
    Main,
    Logging,
    LogWindow,
    LogEntry,
    LicenseApprovals,
    /// <summary>
    /// ~0 sets every bit, so All is -1 and contains each member above.
    /// </summary>
    All = ~0,
}
