/*
 * Pushes screenshot results from outside the hub to Personal Dashboard clients through
 * IHubContext. Each method builds connection options holding an error text, a Redis message type,
 * the payload, the username and the customer id. The connection manager looks up the user's
 * connections and relays the message to remote EUS instances that hold some. The method then sends
 * to connections on this instance, if any. The strings given to SendAsync are the client-side
 * handler names, and each matches the Redis message type used for relaying.
 */
#region

using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;
using BravaTia.EUS.Hubs;
using BravaTia.EUS.Orchestration.Dependencies.SignalR;
using BravaTia.EUS.Orchestration.Models.Redis;
using BravaTia.EUS.Orchestration.Models.SignalR;
using BravaTia.Shared;
using BravaTia.Shared.DI;
using BravaTia.Shared.DIDependencies.Logging;
using BravaTia.Shared.Models;

#endregion

namespace BravaTia.EUS.Hubs;

public class PersonalDashboardAgentActionsHubMethods : IPersonalDashboardAgentActionsHubMethods
{
    private readonly IHubContext<PersonalDashboardAgentActionsHub> _hubContext;
    private readonly IPersonalDashboardAgentActionsHubConnectionManager _connectionManager;
    private readonly ILogger _logger;

    #region Constructors

    public PersonalDashboardAgentActionsHubMethods(
        ILogger logger,
        IHubContext<PersonalDashboardAgentActionsHub> hubContext,
        IPersonalDashboardAgentActionsHubConnectionManager connectionManager)
    {
        _logger = logger;
        _hubContext = hubContext;
        _connectionManager = connectionManager;
    }

    #endregion

    public async Task DisplayReleasedProcessScreenshot(ReleasedProcessScreenshot releasedProcessScreenshot, string username, string customerId)
    {
        // Get connections by customer ID, username and pass message to a remote EUS, if any exist
        var hubConnectionOptions = new PersonalDashboardAgentActionsHubGetConnectionOptions<ReleasedProcessScreenshot>(
                                                                                                                       "No Personal Dashboard client was found under the username " + username + " for customer " + customerId,
                                                                                                                       PersonalDashboardAgentActionsRedisMessageType.DisplayReleasedProcessScreenshot,
                                                                                                                       releasedProcessScreenshot,
                                                                                                                       username,
                                                                                                                       customerId,
                                                                                                                       true
                                                                                                                      );
        // This call can already deliver the message to other instances, so what follows only
        // covers local connections.
        var hubConnectionCheckResult = await _connectionManager.GetConnectionsByUsernameAndPassMessageToRemoteClientsIfAny(hubConnectionOptions);
        // With no local connection, the message has either been relayed or has no recipient, and
        // nothing more is done here.
        if (!hubConnectionCheckResult.HasConnectionOnThisEusInstance)
        {
            return;
        }

        _logger.Info(FunctionalPart.SignalR, "SENDING: DisplayReleasedProcessScreenshot", hubConnectionCheckResult.ConnectionIds, releasedProcessScreenshot.ProcessGuid);
        // Every local connection of the user receives the screenshot, not only the first one.
        await _hubContext.Clients.Clients(hubConnectionCheckResult.ConnectionIds.ToList()).SendAsync("DisplayReleasedProcessScreenshot", releasedProcessScreenshot);
    }

    /// <summary>
    /// The payload is only the process GUID, so the client is told which screenshot request found
    /// nothing.
    /// </summary>
    public async Task DisplayInformationThatTheReleasedProcessScreenshotWasNotFound(string processGuid, string username, string customerId)
    {
        // Get connections by customer ID, username and pass message to a remote EUS, if any exist
        var hubConnectionOptions = new PersonalDashboardAgentActionsHubGetConnectionOptions<string>(
                                                                                                    "No Personal Dashboard client was found under the username " + username + " for customer " + customerId,
                                                                                                    PersonalDashboardAgentActionsRedisMessageType.DisplayInformationThatTheReleasedProcessScreenshotWasNotFound,
                                                                                                    processGuid,
                                                                                                    username,
                                                                                                    customerId,
                                                                                                    true
                                                                                                   );
        // Same routing as DisplayReleasedProcessScreenshot, with the matching Redis message type
        // so that remote instances can relay it the same way.
        var hubConnectionCheckResult = await _connectionManager.GetConnectionsByUsernameAndPassMessageToRemoteClientsIfAny(hubConnectionOptions);
        if (!hubConnectionCheckResult.HasConnectionOnThisEusInstance)
        {
            return;
        }

        _logger.Info(FunctionalPart.SignalR, "SENDING: DisplayInformationThatTheReleasedProcessScreenshotWasNotFound", hubConnectionCheckResult.ConnectionIds, processGuid);
        // All local connections of the user get the GUID under the handler name
        // "DisplayInformationThatTheReleasedProcessScreenshotWasNotFound".
        await _hubContext.Clients.Clients(hubConnectionCheckResult.ConnectionIds.ToList()).SendAsync("DisplayInformationThatTheReleasedProcessScreenshotWasNotFound", processGuid);
    }
}
