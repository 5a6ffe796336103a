/*
 * Connects browser log windows to agent logs through a second SignalR hub. LogWindowHub, open only
 * to authenticated callers, records each connection id on connect and removes it on disconnect.
 * The client then calls OnConnected with its info, which registers the client, answers it with the
 * log paths and host names of that user's connected agents, and asks those agents to send logs.
 * LogWindowHubMethods works from outside a hub call through the hub context: it refreshes the
 * connected-agent list and forwards log lines to the user's windows, sending only when a matching
 * connection is on this instance.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.SignalR;
using BravaTia.EUS.Orchestration.Dependencies.SignalR;
using BravaTia.EUS.Orchestration.Models.SignalR;
using BravaTia.Shared.DI;
using BravaTia.Shared.DIDependencies;
using BravaTia.Shared.DIDependencies.Logging;
using BravaTia.Shared.Models;

namespace BravaTia.EUS.Hubs
{
    // used by logwindowhub-client.ts
    [Authorize]
    public class LogWindowHub : Hub
    {
        private readonly ILogger _logger;
        private readonly IAuthenticationProvider _authenticationProvider;
        private readonly ILogWindowHubConnectionManager _logWindowHubConnectionManager;
        private readonly IAgentsHubConnectionManager _agentsHubConnectionManager;
        private readonly IAgentsHubMethods _agentsHubMethods;

        public LogWindowHub(ILogger logger,
            IAuthenticationProvider authenticationProvider,
            ILogWindowHubConnectionManager logWindowHubConnectionManager,
            IAgentsHubConnectionManager agentsHubConnectionManager,
            IAgentsHubMethods agentsHubMethods)
        {
            _logger = logger;
            _authenticationProvider = authenticationProvider;
            _logWindowHubConnectionManager = logWindowHubConnectionManager;
            _agentsHubConnectionManager = agentsHubConnectionManager;
            _agentsHubMethods = agentsHubMethods;
        }

        public override Task OnConnectedAsync()
        {
            var customerId = _authenticationProvider.CustomerId;
            _logger.Info(FunctionalPart.LogWindowHub, "OnConnectedAsync: Adding web socket connection " + Context.ConnectionId + " for customer " + customerId);

            // Registration is synchronous, and a failure only logs an error; the connection is
            // still accepted and base.OnConnectedAsync still runs.
            var result = _logWindowHubConnectionManager.OnConnectedAsync(Context.ConnectionId);
            if (result.SuccessfullyAdded)
                _logger.Info(FunctionalPart.LogWindowHub,
                    "OnConnectedAsync: Added web socket connection " + Context.ConnectionId + " for customer " + customerId);
            else
                _logger.Error(FunctionalPart.LogWindowHub,
                    "OnConnectedAsync: Failed to add web socket connection " + Context.ConnectionId + " for customer " + customerId);

            return base.OnConnectedAsync();
        }

        public override async Task OnDisconnectedAsync(System.Exception exception)
        {
            var customerId = _authenticationProvider.CustomerId;
            _logger.Info(FunctionalPart.LogWindowHub, "OnDisconnectedAsync: Removing web socket connection " + Context.ConnectionId + " for customer " + _authenticationProvider.CustomerId);

            // A false result is logged only as a warning, and the base disconnect handler runs
            // either way.
            var result = await _logWindowHubConnectionManager.OnDisconnectedAsync(Context.ConnectionId);
            if (result)
                _logger.Info(FunctionalPart.LogWindowHub,
                    "OnDisconnectedAsync: Removed web socket connection " + Context.ConnectionId + " for customer " + customerId);
            else
                _logger.Warning(FunctionalPart.LogWindowHub,
                    "OnDisconnectedAsync: Failed to remove web socket connection " + Context.ConnectionId + " for customer " + customerId);

            await base.OnDisconnectedAsync(exception);
        }

        public async Task OnConnected(LogWindowClientInfo logWindowClientInfo)
        {
            // CustomerId is overwritten with the authenticated value before storing, so any
            // customer the client sent is ignored and later lookups stay within the caller's
            // customer.
            logWindowClientInfo.CustomerId = _authenticationProvider.CustomerId;
            // The client is stored before replying, so later UpdateConnectedAgents or ShowLog
            // lookups for this username can already find this connection.
            await _logWindowHubConnectionManager.AddNewClientAsync(logWindowClientInfo, Context.ConnectionId);

            _logger.Info(FunctionalPart.LogWindowHub, "SENDING: UpdateConnectedAgents", Context.ConnectionId);
            // Replies only to the calling connection, not to every window of the user.
            var hubCallerClient = Clients.Client(Context.ConnectionId);
            var paths = await _agentsHubConnectionManager.GetAllLogsPathsAndHostNamesWhereAgentsAreConnectedForUser(logWindowClientInfo.Username, logWindowClientInfo.CustomerId);

            await hubCallerClient.SendAsync("UpdateConnectedAgents", paths);

            // Last step: agents of this username are told to start sending logs; AgentsHubMethods
            // scopes that by its own CustomerId delegate, not by the value set here.
            await _agentsHubMethods.SendLogs(logWindowClientInfo.Username);
        }
    }

    public class LogWindowHubMethods : ILogWindowHubMethods
    {
        private readonly ILogger _logger;
        private readonly IHubContext<LogWindowHub> _hubContext;
        private readonly ILogWindowHubConnectionManager _logWindowHubConnectionManager;
        private readonly IAgentsHubConnectionManager _agentsHubConnectionManager;

        public LogWindowHubMethods(ILogger logger,
            IHubContext<LogWindowHub> hubContext,
            ILogWindowHubConnectionManager logWindowHubConnectionManager,
            IAgentsHubConnectionManager agentsHubConnectionManager)
        {
            _logger = logger;
            _hubContext = hubContext;
            _logWindowHubConnectionManager = logWindowHubConnectionManager;
            _agentsHubConnectionManager = agentsHubConnectionManager;
        }

        public async Task UpdateConnectedAgents(string username, string customerId)
        {
            // LogWindowHubGetConnectionOptions takes the message type second and the payload
            // third, the reverse of HubGetConnectionOptions; here message text and payload are
            // empty, and the flag is false where ShowLog passes true.
            var options = new LogWindowHubGetConnectionOptions<string>(
                string.Empty,
                Orchestration.Models.Redis.LogWindowRedisMessageType.UpdateConnectedAgents,
                string.Empty,
                username,
                customerId,
                false
            );

            var connectionCheckResult = await _logWindowHubConnectionManager.GetConnectionsByUsernameAndPassMessageToRemoteClientsIfAny(options);
            if (!connectionCheckResult.HasConnectionOnThisEusInstance)
                return;

            _logger.Info(FunctionalPart.LogWindowHub, "SENDING: UpdateConnectedAgents", connectionCheckResult.ConnectionIds);
            var clients = _hubContext.Clients.Clients(connectionCheckResult.ConnectionIds.ToList());
            // Paths are fetched only after local connections are found, so the lookup is skipped
            // when none of this user's windows are on this instance; all local windows of the user
            // get the same list.
            var paths = await _agentsHubConnectionManager.GetAllLogsPathsAndHostNamesWhereAgentsAreConnectedForUser(username, customerId);

            await clients.SendAsync("UpdateConnectedAgents", paths);
        }

        public async Task ShowLog(string log, string username, string customerId, string hostName)
        {
            // Pairs the log text with its host name, so the window receives both in one object.
            var logMessage = new LogMessage() { Log = log, HostName = hostName };
            var options = new LogWindowHubGetConnectionOptions<LogMessage>(
                "No log windows opened by the user under the username " + username + " for customer " + customerId,
                Orchestration.Models.Redis.LogWindowRedisMessageType.ShowLog,
                logMessage,
                username,
                customerId,
                true
            );
            var connectionCheckResult = await _logWindowHubConnectionManager.GetConnectionsByUsernameAndPassMessageToRemoteClientsIfAny(options);

            if (!connectionCheckResult.HasConnectionOnThisEusInstance)
                return;

            // Logged at Verbose, while the other sends in this document log at Info.
            _logger.Verbose(FunctionalPart.LogWindowHub, "SENDING: ShowLog", connectionCheckResult.ConnectionIds);
            var clients = _hubContext.Clients.Clients(connectionCheckResult.ConnectionIds.ToList());
            await clients.SendAsync("ShowLog", logMessage);
        }
    }
}
