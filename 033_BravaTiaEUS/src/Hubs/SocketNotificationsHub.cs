/*
 * SignalR hub through which the web UI receives notifications over a socket instead of Web Push.
 * Connect and disconnect register the raw connection with the connection manager. IsSubscribed
 * reports whether the user has a socket connection on this instance or one recorded in Redis.
 * OnSubscribe moves a user to socket notifications: it drops any Web Push registration, removes an
 * earlier client for the same user and customer, then stores this connection under the
 * authenticated customer. The customer id always comes from the authentication provider and never
 * from the caller.
 */
#region

using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.SignalR;
using BravaTia.EUS.Orchestration.Dependencies.SignalR;
using BravaTia.EUS.Orchestration.Models.SignalR;
using BravaTia.PushNotifications.Service.Infrastructure;
using BravaTia.Shared;
using BravaTia.Shared.DI;
using BravaTia.Shared.DIDependencies.Logging;
using BravaTia.Shared.Models.Notifications;

#endregion

namespace BravaTia.EUS.Hubs;

[Authorize]
public class SocketNotificationsHub : Hub
{
    #region Properties

    private readonly IPushNotificationService _pushNotificationService;
    private readonly IAuthenticationProvider _authenticationProvider;
    private readonly ILogger _logger;
    private readonly ISocketNotificationsHubConnectionManager _socketNotificationsHubConnectionManager;

    #endregion

    #region Constructors

    public SocketNotificationsHub(
        IPushNotificationService pushNotificationService,
        IAuthenticationProvider authenticationProvider,
        ILogger logger,
        ISocketNotificationsHubConnectionManager socketNotificationsHubConnectionManager
    )
    {
        _pushNotificationService = pushNotificationService;
        _authenticationProvider = authenticationProvider;
        _logger = logger;
        _socketNotificationsHubConnectionManager = socketNotificationsHubConnectionManager;
    }

    #endregion

    #region OnConnectedAsync / OnDisconnectedAsync

    public override Task OnConnectedAsync()
    {
        var customerId = _authenticationProvider.CustomerId;
        _logger.Info(FunctionalPart.WebUi, $"OnConnectedAsync: Adding web socket connection {Context.ConnectionId} for customer {customerId}");
        // At this point the connection has no user details; those come only from OnSubscribe, and
        // failure to add is only logged.
        var tryAddNewHubConnectionResult = _socketNotificationsHubConnectionManager.OnConnectedAsync(Context.ConnectionId);
        if (tryAddNewHubConnectionResult.SuccessfullyAdded)
        {
            _logger.Info(FunctionalPart.WebUi, $"OnConnectedAsync: Added web socket connection {Context.ConnectionId} for customer {customerId}");
        }
        else
        {
            _logger.Error(FunctionalPart.WebUi, $"OnConnectedAsync: Failed to add web socket connection {Context.ConnectionId} for customer {customerId}");
        }

        return base.OnConnectedAsync();
    }

    public override async Task OnDisconnectedAsync(System.Exception exception)
    {
        var customerId = _authenticationProvider.CustomerId;
        _logger.Info(FunctionalPart.WebUi, $"OnDisconnectedAsync: Removing web socket connection {Context.ConnectionId} for customer {customerId}");
        // A failed removal is logged as a warning, and the base disconnect still runs.
        var isSuccessfullyRemoved = await _socketNotificationsHubConnectionManager.OnDisconnectedAsync(Context.ConnectionId);
        if (isSuccessfullyRemoved)
        {
            _logger.Info(FunctionalPart.WebUi, $"OnDisconnectedAsync: Removed web socket connection {Context.ConnectionId} for customer {customerId}");
        }
        else
        {
            _logger.Warning(FunctionalPart.WebUi, $"OnDisconnectedAsync: Failed to remove web socket connection {Context.ConnectionId} for customer {customerId}");
        }

        await base.OnDisconnectedAsync(exception);
    }

    #endregion

    #region Public Hub Methods

    public async Task<bool> IsSubscribed(string userName)
    {
        var customerId = _authenticationProvider.CustomerId;
        _logger.Info(FunctionalPart.WebUi, $"IsSubscribed: Checking subscription status for user {userName} for customer {customerId}");
        // The user name comes from the caller, but the customer is the authenticated one, so the
        // check only looks within the caller's own customer.
        var connectionCheckResult = await _socketNotificationsHubConnectionManager.HasConnectionAsync(userName, customerId);
        // True when a connection exists on this instance or, through Redis, on any other instance.
        return connectionCheckResult.HasConnectionOnThisEusInstance || connectionCheckResult.ConnectionExistsInRedis;
    }

    /// <summary>
    /// Subscription done by web-ui
    /// </summary>
    public async Task OnSubscribe(SocketNotificationClientInfo socketNotificationClientInfo)
    {
        var customerId = _authenticationProvider.CustomerId;
        _logger.Info(FunctionalPart.WebUi, $"OnSubscribe: Adding subscription for user {socketNotificationClientInfo.Username} for customer {customerId}. Connection Id: {Context.ConnectionId}");

        // If previously registered for Web Push notifications, discard the registration
        if (await _pushNotificationService.IsUserStoredForWebPushNotifications(socketNotificationClientInfo.Username))
        {
            // After this, the user has no Web Push registration, and notifications depend on the
            // socket client added below.
            await _pushNotificationService.DiscardSubscriptionByUsername(socketNotificationClientInfo.Username);
        }

        // Any earlier client of this user and customer is removed first, on this or another
        // instance through Redis, so the add below leaves this connection as the user's client. A
        // removal is logged as a duplicate warning, not treated as an error.
        var removedExistingClient = await _socketNotificationsHubConnectionManager.TryRemoveExistingClientAndPublishToRedisIfNeededAsync(socketNotificationClientInfo.Username, customerId);
        if (removedExistingClient)
        {
            _logger.Warning(FunctionalPart.WebUi, $"Removed duplicate connection for user {socketNotificationClientInfo.Username} for customer {customerId}.");
        }

        // The customer is set from authentication just before storing, overriding whatever the
        // client sent.
        socketNotificationClientInfo.CustomerId = customerId;
        await _socketNotificationsHubConnectionManager.AddNewClientAsync(socketNotificationClientInfo, Context.ConnectionId);
    }

    #endregion
}
