/*
 * When cloud mode is on, this service listens on five Redis pub/sub channels so that a request
 * made on one service instance reaches the instance that holds the matching client connection, and
 * so that process changes are shared across instances. StartAsync subscribes to each configured
 * channel and turns each message into its typed form. It drops any message that carries this
 * instance's own identifier and passes the rest to that channel's handler. The agent, log-window
 * and personal-dashboard handlers first check that the target client is connected here, then
 * resolve hub-method services from a new DI scope and dispatch on the message type. The processes
 * handler updates the repository directly, and StopAsync unsubscribes every channel and closes the
 * factory's connections.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using BravaTia.EUS.Orchestration.Dependencies.SignalR;
using BravaTia.EUS.Orchestration.Models.Redis;
using BravaTia.Shared.DI;
using BravaTia.Shared.Domain;
using BravaTia.Shared.DIDependencies;
using BravaTia.Shared.DIDependencies.Logging;
using StackExchange.Redis.MultiplexerPool;

namespace BravaTia.EUS.Orchestration.Services.Redis;

public class RedisSubscriptionHostedService : IHostedService
{
    /// <summary>
    /// Null unless IsCloudMode was true at construction. StartAsync and StopAsync invoke it only
    /// after the same check, which is why both can use the null-forgiving operator on it.
    /// </summary>
    private readonly Func<Task<IReconnectableConnectionMultiplexer>>? _getRedisConnection;
    private readonly IConfig _config;
    /// <summary>
    /// Opens one DI scope per handled message, and the hub-method services are resolved from that
    /// scope.
    /// </summary>
    private readonly IServiceScopeFactory _serviceScopeFactory;
    private readonly ILogger _logger;
    private readonly ISocketNotificationsHubConnectionManager _socketNotificationsHubConnectionManager;
    private readonly IAgentsHubConnectionManager _agentsHubConnectionManager;
    private readonly ILogWindowHubConnectionManager _logWindowHubConnectionManager;
    private readonly IPersonalDashboardAgentActionsHubConnectionManager _personalDashboardAgentActionsHubConnectionManager;
    /// <summary>
    /// The processes handler updates this repository directly, without the local-connection check
    /// that the hub handlers use.
    /// </summary>
    private readonly IProcessesRepository _processesRepository;
    /// <summary>
    /// Supplies this instance's identifier, which is compared with the identifier carried in each
    /// incoming message.
    /// </summary>
    private readonly IEUSInstanceIdentifierProvider _instanceIdentifierProvider;
    /// <summary>
    /// Each flag is held per asynchronous flow: a handler sets its flag before it acts, and only
    /// the calls made within that handler see it, not other requests running at the same time. The
    /// matching ShouldPublish... method reads the flag and clears it, so the handler's call that
    /// would publish is told not to. This keeps a message that came in from another instance from
    /// being sent back out on the channel.
    /// </summary>
    private static readonly AsyncLocal<bool> HandlingRedisAgentRequest = new(), HandlingRedisLogWindowRequest = new(),
        HandlingRedisPersonalDashboardAgentActionsRequest = new(), HandlingRedisProcessesRequest = new();
    /// <summary>
    /// These wrap the AsyncLocal values. Because the backing fields are static, every instance of
    /// this service shares them, but each async flow still keeps its own value.
    /// </summary>
    private static bool IsCurrentlyHandlingRedisAgentRequest { get => HandlingRedisAgentRequest.Value; set => HandlingRedisAgentRequest.Value = value; }
    private static bool IsCurrentlyHandlingRedisLogWindowRequest { get => HandlingRedisLogWindowRequest.Value; set => HandlingRedisLogWindowRequest.Value = value; }
    private static bool IsCurrentlyHandlingRedisPersonalDashboardAgentActionsRequest { get => HandlingRedisPersonalDashboardAgentActionsRequest.Value; set => HandlingRedisPersonalDashboardAgentActionsRequest.Value = value; }
    private static bool IsCurrentlyHandlingRedisProcessesRequest { get => HandlingRedisProcessesRequest.Value; set => HandlingRedisProcessesRequest.Value = value; }

    public RedisSubscriptionHostedService(
        IConfig config,
        IServiceScopeFactory serviceScopeFactory,
        ILogger logger,
        ISocketNotificationsHubConnectionManager socketNotificationsHubConnectionManager, 
        IAgentsHubConnectionManager agentsHubConnectionManager,
        ILogWindowHubConnectionManager logWindowHubConnectionManager,
        IPersonalDashboardAgentActionsHubConnectionManager personalDashboardAgentActionsHubConnectionManager,
        IProcessesRepository processesRepository,
        IEUSInstanceIdentifierProvider instanceIdentifierProvider)
    {
        _config = config;
        _logger = logger;
        _serviceScopeFactory = serviceScopeFactory;
        _socketNotificationsHubConnectionManager = socketNotificationsHubConnectionManager;
        _agentsHubConnectionManager = agentsHubConnectionManager;
        _logWindowHubConnectionManager = logWindowHubConnectionManager;
        _personalDashboardAgentActionsHubConnectionManager = personalDashboardAgentActionsHubConnectionManager;
        _processesRepository = processesRepository;
        _instanceIdentifierProvider = instanceIdentifierProvider;

        if (_config.IsCloudMode)
        {
            _getRedisConnection = RedisConnectionFactory.GetConnection;
        }
    }

    /// <summary>
    /// Read-and-clear check for the flag that HandleRedisAgentSubscription sets. Example: with the
    /// flag true, the first call returns false and clears the flag, so a second call in the same
    /// flow returns true. With the flag false, it returns true and changes nothing.
    /// </summary>
    public static bool ShouldPublishMessageToRedisAgentSubscriptions()
    {
        var value = IsCurrentlyHandlingRedisAgentRequest;
        if (value)
        {
            IsCurrentlyHandlingRedisAgentRequest = false;
        }

        return !value;
    }
    
    /// <summary>
    /// Same read-and-clear rule as the agent check, applied to the flag that
    /// HandleRedisLogWindowSubscription sets.
    /// </summary>
    public static bool ShouldPublishMessageToRedisLogWindowSubscriptions()
    {
        var value = IsCurrentlyHandlingRedisLogWindowRequest;
        if (value)
        {
            IsCurrentlyHandlingRedisLogWindowRequest = false;
        }

        return !value;
    }
    
    /// <summary>
    /// Same read-and-clear rule, applied to the flag that
    /// HandleRedisPersonalDashboardAgentActionsSubscription sets.
    /// </summary>
    public static bool ShouldPublishMessageToRedisPersonalDashboardAgentActionsSubscriptions()
    {
        var value = IsCurrentlyHandlingRedisPersonalDashboardAgentActionsRequest;
        if (value)
        {
            IsCurrentlyHandlingRedisPersonalDashboardAgentActionsRequest = false;
        }

        return !value;
    }

    /// <summary>
    /// Same read-and-clear rule, applied to the flag that HandleRedisProcessesSubscription sets.
    /// </summary>
    public static bool ShouldPublishMessageToRedisProcessesSubscriptions()
    {
        var value = IsCurrentlyHandlingRedisProcessesRequest;
        if (value)
        {
            IsCurrentlyHandlingRedisProcessesRequest = false;
        }

        return !value;
    }

    public async Task StartAsync(CancellationToken cancellationToken)
    {
        // Outside cloud mode nothing is subscribed. StopAsync returns at once under the same
        // check, so this path just ends start-up.
        if (!_config.IsCloudMode)
        {
            await StopAsync(cancellationToken);
            return;
        }
        
        // One connection serves all five subscriptions, and each GetSubscriber call below returns
        // a subscriber over it.
        var connection = await _getRedisConnection!.Invoke();
        var subscriber = connection.Connection.GetSubscriber();
        (await subscriber.SubscribeAsync(_config.Redis.AgentChannel.Channel)).OnMessage(async channelMessage =>
        {
            // The queue-based SubscribeAsync overload is used here, and StackExchange.Redis awaits
            // an async OnMessage handler one message at a time per channel. So agent messages are
            // handled in the order they arrive.
            var message = AgentsHubMethodsRedisMessage.Deserialize(channelMessage.Message);
            // Messages this instance published itself carry its own identifier and are skipped
            // here.
            if (ShouldHandlePublishedMessage(message.EusInstanceIdentifier))
            {
                await HandleRedisAgentSubscription(message);
            }
        });
        
        var logWindowSubscriber = connection.Connection.GetSubscriber();
        (await logWindowSubscriber.SubscribeAsync(_config.Redis.LogWindowChannel.Channel)).OnMessage(async channelMessage =>
        {
            var message = LogWindowRedisMessage.Deserialize(channelMessage.Message);
            if (ShouldHandlePublishedMessage(message.EusInstanceIdentifier))
            {
                await HandleRedisLogWindowSubscription(message);
            }
        });
        
        var personalDashboardAgentActionsSubscriber = connection.Connection.GetSubscriber();
        (await personalDashboardAgentActionsSubscriber.SubscribeAsync(_config.Redis.PersonalDashboardAgentActionsChannel.Channel)).OnMessage(async channelMessage =>
        {
            var message = PersonalDashboardAgentActionsRedisMessage.Deserialize(channelMessage.Message);
            if (ShouldHandlePublishedMessage(message.EusInstanceIdentifier))
            {
                await HandleRedisPersonalDashboardAgentActionsSubscription(message);
            }
        });
        
        var processesSubscriber = connection.Connection.GetSubscriber();
        (await processesSubscriber.SubscribeAsync(_config.Redis.ProcessesChannel.Channel)).OnMessage(async channelMessage =>
        {
            var message = ProcessStateChangeRedisMessage.Deserialize(channelMessage.Message);
            if (ShouldHandlePublishedMessage(message.EusInstanceIdentifier))
            {
                await HandleRedisProcessesSubscription(message);
            }
        });

        // The socket-notification channel uses the callback overload instead of a message queue.
        // The callback is synchronous, so the handler's task is started but not awaited, and the
        // callback returns before the handler finishes. The handler catches its own exceptions.
        await connection.Connection.GetSubscriber().SubscribeAsync(_config.Redis.SocketNotificationsChannel.Channel, (_, value) =>
        {
            var message = SocketNotificationRedisMessage.Deserialize(value);
            
            if (ShouldHandlePublishedMessage(message.EusInstanceIdentifier))
            {
                HandleRedisSocketNotificationSubscription(message);
            }
        });
    }

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        if (!_config.IsCloudMode)
        {
            return;
        }
        
        // The connection is fetched again from the factory. If the result is null, unsubscribing
        // is skipped but the connections are still closed.
        var subscriber = (await _getRedisConnection!.Invoke())?.Connection.GetSubscriber();
        if (subscriber != null)
        {
            await subscriber.UnsubscribeAllAsync();
        }
        
        // Runs after UnsubscribeAllAsync so that the unsubscribe is sent over a connection that is
        // still open.
        await RedisConnectionFactory.CloseAllConnections();
    }

    private bool ShouldHandlePublishedMessage(Guid guid)
    {
        // Returns true when the message came from another instance. Example: instance A publishes
        // with identifier X, and every subscriber receives it, A included. A sees that X equals
        // its own identifier and returns false, while instance B returns true.
        return _instanceIdentifierProvider.GetInstanceIdentifier() != guid;
    }

    private async Task HandleRedisSocketNotificationSubscription(SocketNotificationRedisMessage message)
    {
        try
        {
            _logger.Info(FunctionalPart.Orchestration, $"HandleRedisSocketNotificationSubscription: Following message was received: {message}");

            // Every instance receives the message, but only an instance that holds the client's
            // connection acts on it. All others return here.
            if (!_socketNotificationsHubConnectionManager.HasLocalConnection(message))
            {
                return;
            }

            switch (message.MessageType)
            {
                case SocketNotificationRedisMessageType.Remove:
                    _socketNotificationsHubConnectionManager.TryRemoveLocalClient(message.Key.Username, message.Key.CustomerId);
                    break;
                case SocketNotificationRedisMessageType.SendSocketNotification:
                    // The scope ties the hub-method service's lifetime to this one message and is
                    // disposed when the block ends.
                    using (var scope = _serviceScopeFactory.CreateScope())
                    {
                        var socketNotificationsHubMethods = scope.ServiceProvider.GetService<ISocketNotificationsHubMethods>();

                        if (socketNotificationsHubMethods == null)
                        {
                            _logger.Error(FunctionalPart.Orchestration,
                                $"HandleRedisSocketNotificationSubscription: Couldn't create ISocketNotificationsHubMethods instance.");
                            // The break leaves the switch and disposes the scope, so nothing is
                            // sent.
                            break;
                        }

                        await socketNotificationsHubMethods.SendWebSocketNotification(message.NotificationPayload, message.Key.CustomerId);
                    }

                    break;
                default:
                    // A message of an unknown type is logged with its payload and key and is
                    // otherwise ignored.
                    _logger.Warning(FunctionalPart.Orchestration, $"HandleRedisSocketNotificationSubscription: incoming message could not have been parsed. Type: {message.MessageType}, notification payload: {message.NotificationPayload}, key: {message.Key}");
                    break;
            }
        }
        catch (Exception e)
        {
            _logger.Error(FunctionalPart.Orchestration, $"HandleRedisProcessesSubscription: Failed to handle Redis subscription message.\nError: " + e.Message);
        }
    }

    private async Task HandleRedisAgentSubscription(AgentsHubMethodsRedisMessage message)
    {
        try
        {
            // Set before any hub call so that code reached from this handler sees the flag and
            // does not republish to the agent channel. It is reset on the early returns for a
            // missing local connection, after the dispatch, and in the catch.
            IsCurrentlyHandlingRedisAgentRequest = true;
            
            _logger.Info(FunctionalPart.Orchestration, $"HandleRedisAgentSubscription: Following message was received: {message}");

            // These four types target one agent machine and carry a host name, so the local
            // connection must match on host as well as username and customer id. All other types
            // match on username and customer id only.
            if (message.HubMessageType == HubMessageType.ChangeAgentMinimumLogLevel ||
                message.HubMessageType == HubMessageType.OpenAgentLogFilesLocation ||
                message.HubMessageType == HubMessageType.RestartTheAgent ||
                message.HubMessageType == HubMessageType.GetReleasedProcessScreenshot)
            {
                // With no matching connection here, the flag is cleared and the handler stops.
                if (!_agentsHubConnectionManager.HasLocalConnectionByUsernameAndCustomerIdAndHostName(message))
                {
                    IsCurrentlyHandlingRedisAgentRequest = false;
                    return;
                }    
            }
            else
            {
                if (!_agentsHubConnectionManager.HasLocalConnectionByUsernameAndCustomerId(message))
                {
                    IsCurrentlyHandlingRedisAgentRequest = false;
                    return;
                }
            }

            using (var scope = _serviceScopeFactory.CreateScope())
            {
                var agentsHubMethods = scope.ServiceProvider.GetService<IAgentsHubMethods>();

                if (agentsHubMethods == null)
                {
                    _logger.Warning(FunctionalPart.Orchestration,
                        $"HandleRedisAgentSubscription: Couldn't create IAgentsHubMethods instance.");
                    return;
                }

                // The customer id is set on the scoped instance before any call, so the hub
                // methods below act for the customer named in the message.
                agentsHubMethods.SetCustomerIdForCurrentInstance(message.Key.CustomerId);
                
                // Host-specific types add message.HostName. The rest pass message.Data, the key's
                // username, or both, depending on the call.
                switch (message.HubMessageType)
                {
                    case HubMessageType.ResumeProcess:
                        await agentsHubMethods.ResumeProcess(message.Data);
                        break;
                    case HubMessageType.ShowDocument:
                        await agentsHubMethods.ShowDocument(message.Data);
                        break;
                    case HubMessageType.SetActiveProject:
                        await agentsHubMethods.SetActiveProject(message.Data, message.Key.Username);
                        break;
                    case HubMessageType.SendShowLogSettings:
                        await agentsHubMethods.SendLogs(message.Key.Username);
                        break;
                    case HubMessageType.StopSendingLogs:
                        await agentsHubMethods.StopSendingLogs(message.Key.Username);
                        break;
                    case HubMessageType.SetArcGisLevel:
                        await agentsHubMethods.SetArcGisLevel(message.Data, message.Key.Username);
                        break;
                    case HubMessageType.ChangeAgentMinimumLogLevel:
                        await agentsHubMethods.ChangeAgentMinimumLogLevel(message.Key.Username, message.HostName, message.Data);
                        break;
                    case HubMessageType.OpenAgentLogFilesLocation:
                        await agentsHubMethods.OpenAgentLogFilesLocation(message.Key.Username, message.HostName);
                        break;
                    case HubMessageType.RestartTheAgent:
                        await agentsHubMethods.RestartTheAgent(message.Key.Username, message.HostName);
                        break;
                    case HubMessageType.GetReleasedProcessScreenshot:
                        await agentsHubMethods.GetReleasedProcessScreenshot(message.Key.Username, message.HostName, message.Data);
                        break;
                    // A message of an unknown type is logged and dropped, and the flag is still
                    // cleared after the scope ends.
                    default:
                        _logger.Warning(FunctionalPart.Orchestration, $"HandleRedisAgentSubscription: incoming message could not have been parsed. Type: {message.HubMessageType}, key: {message.Key}, data: {message.Data}");
                        break;
                }
            }

            IsCurrentlyHandlingRedisAgentRequest = false;
        }
        catch (Exception e)
        {
            // Only the exception message is logged, and nothing is rethrown, so failures do not
            // reach the Redis callback. The flag is reset so that this flow does not go on
            // suppressing agent publishes.
            _logger.Error(FunctionalPart.Orchestration, $"HandleRedisAgentSubscription: Failed to handle Redis subscription message.\nError: " + e.Message);
            IsCurrentlyHandlingRedisAgentRequest = false;
        }
    }
    
    private async Task HandleRedisLogWindowSubscription(LogWindowRedisMessage message)
    {
        try
        {
            // Follows the agent handler's pattern: mark the flow, check for a local log-window
            // connection, resolve hub methods from a new scope, dispatch on the type, then clear
            // the flag.
            IsCurrentlyHandlingRedisLogWindowRequest = true;
            
            _logger.Info(FunctionalPart.Orchestration, $"HandleRedisLogWindowSubscription: Following message was received: {message}");

            // Only an instance that holds the log window's connection continues. The others clear
            // the flag and return.
            if (!_logWindowHubConnectionManager.HasLocalConnection(message))
            {
                IsCurrentlyHandlingRedisLogWindowRequest = false;
                return;
            }

            using (var scope = _serviceScopeFactory.CreateScope())
            {
                var logWindowHubMethods = scope.ServiceProvider.GetService<ILogWindowHubMethods>();

                if (logWindowHubMethods == null)
                {
                    _logger.Warning(FunctionalPart.Orchestration,
                        $"HandleRedisLogWindowSubscription: Couldn't create ILogWindowHubMethods instance.");
                    return;
                }                

                switch (message.MessageType)
                {
                    case LogWindowRedisMessageType.UpdateConnectedAgents:
                        await logWindowHubMethods.UpdateConnectedAgents(message.Key.Username, message.Key.CustomerId);
                        break;
                    case LogWindowRedisMessageType.ShowLog:
                        // ShowLog forwards the log text from the message data, along with the host
                        // name the log came from, plus the key's username and customer id.
                        await logWindowHubMethods.ShowLog(message.Data.Log, message.Key.Username, message.Key.CustomerId, message.Data.HostName);
                        break;
                    default:
                        _logger.Warning(FunctionalPart.Orchestration, $"HandleRedisLogWindowSubscription: incoming message could not have been parsed. Type: {message.MessageType}, key: {message.Key}");
                        break;
                }
            }

            // Reached after a handled or an unknown type. Either way the flow stops suppressing
            // log-window publishes.
            IsCurrentlyHandlingRedisLogWindowRequest = false;
        }
        catch (Exception e)
        {
            // The error is logged and swallowed, and the flag is reset as on the normal path.
            _logger.Error(FunctionalPart.Orchestration, $"HandleRedisLogWindowSubscription: Failed to handle Redis subscription message.\nError: " + e.Message);
            IsCurrentlyHandlingRedisLogWindowRequest = false;
        }
    }
    
    private async Task HandleRedisPersonalDashboardAgentActionsSubscription(PersonalDashboardAgentActionsRedisMessage message)
    {
        try
        {
            // Same mark, check, scope and dispatch steps as the log-window handler, here for
            // personal-dashboard agent actions.
            IsCurrentlyHandlingRedisPersonalDashboardAgentActionsRequest = true;
            
            _logger.Info(FunctionalPart.Orchestration, $"HandleRedisPersonalDashboardAgentActionsSubscription: Following message was received: {message}");

            // Without a local dashboard connection the flag is cleared and the message is ignored
            // on this instance.
            if (!_personalDashboardAgentActionsHubConnectionManager.HasLocalConnection(message))
            {
                IsCurrentlyHandlingRedisPersonalDashboardAgentActionsRequest = false;
                return;
            }

            using (var scope = _serviceScopeFactory.CreateScope())
            {
                var personalDashboardAgentActionsHubMethods = scope.ServiceProvider.GetService<IPersonalDashboardAgentActionsHubMethods>();

                if (personalDashboardAgentActionsHubMethods == null)
                {
                    _logger.Warning(FunctionalPart.Orchestration,
                        $"HandleRedisPersonalDashboardAgentActionsSubscription: Couldn't create ILogWindowHubMethods instance.");
                    return;
                }
                
                switch (message.MessageType)
                {
                    // Both types pass message.Data with the key's username and customer id. They
                    // differ only in which hub method presents the screenshot result.
                    case PersonalDashboardAgentActionsRedisMessageType.DisplayReleasedProcessScreenshot:
                        await personalDashboardAgentActionsHubMethods.DisplayReleasedProcessScreenshot(message.Data, message.Key.Username, message.Key.CustomerId);
                        break;
                    case PersonalDashboardAgentActionsRedisMessageType.DisplayInformationThatTheReleasedProcessScreenshotWasNotFound:
                        await personalDashboardAgentActionsHubMethods.DisplayInformationThatTheReleasedProcessScreenshotWasNotFound(message.Data, message.Key.Username, message.Key.CustomerId);
                        break;
                    default:
                        _logger.Warning(FunctionalPart.Orchestration, $"HandleRedisPersonalDashboardAgentActionsSubscription: incoming message could not have been parsed. Type: {message.MessageType}, key: {message.Key}");
                        break;
                }
            }

            // Cleared once the dispatch is done, so later calls in this flow may publish again.
            IsCurrentlyHandlingRedisPersonalDashboardAgentActionsRequest = false;
        }
        catch (Exception e)
        {
            // The error is logged and swallowed, and the flag is reset so that suppression does
            // not linger.
            _logger.Error(FunctionalPart.Orchestration, $"HandleRedisPersonalDashboardAgentActionsSubscription: Failed to handle Redis subscription message.\nError: " + e.Message);
            IsCurrentlyHandlingRedisPersonalDashboardAgentActionsRequest = false;
        }
    }
    
    private async Task HandleRedisProcessesSubscription(ProcessStateChangeRedisMessage message)
    {
        try
        {
            // Unlike the other handlers, this one has no local-connection check: every instance
            // other than the publisher applies the process change.
            IsCurrentlyHandlingRedisProcessesRequest = true;
            _logger.Info(FunctionalPart.Orchestration, $"HandleRedisProcessesSubscription: Following message was received: {message}");
            
            switch (message.ProcessStateChangeOperationType)
            {
                // TryAdd passes the whole ReleasedProcess, while TryRemove and the screenshot
                // update identify the process only by ReleasedProcess.ProcessGuid. The add and
                // remove calls are awaited, but the screenshot update is a synchronous call.
                case ProcessStateChangeOperationType.TryAdd:
                    await _processesRepository.AddReleasedProcess(message.ReleasedProcess, message.CustomerId);
                    break;
                case ProcessStateChangeOperationType.TryRemove:
                    await _processesRepository.RemoveReleasedProcess(message.ReleasedProcess.ProcessGuid, message.CustomerId);
                    break;
                case ProcessStateChangeOperationType.TryToUpdateTheHasScreenshotProperty:
                    _processesRepository.UpdateTheHasScreenshotProperty(message.ReleasedProcess.ProcessGuid, message.CustomerId, message.ReleasedProcess.HasScreenshot);
                    break;
                // An unknown operation type is logged with the process and customer id, and the
                // repository is left unchanged.
                default:
                    _logger.Warning(FunctionalPart.Orchestration, $"HandleRedisProcessesSubscription: incoming message could not have been parsed. Type: {message.ProcessStateChangeOperationType}, process: {message.ReleasedProcess}, customerId: {message.CustomerId}");
                    break;
            }
            
            // Cleared after the repository call, so later code in this flow may publish to the
            // processes channel again.
            IsCurrentlyHandlingRedisProcessesRequest = false;
        }
        catch (Exception e)
        {
            // The error is logged without rethrowing, and the flag is reset as on the normal path.
            _logger.Error(FunctionalPart.Orchestration, $"HandleRedisProcessesSubscription: Failed to handle Redis subscription message.\nError: " + e.Message);
            IsCurrentlyHandlingRedisProcessesRequest = false;
        }
    }
}
