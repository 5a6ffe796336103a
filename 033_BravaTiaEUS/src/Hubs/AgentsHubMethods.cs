/*
 * Sends commands from the server to connected agent clients over SignalR, outside of any hub call,
 * through the injected hub context. Every command follows one pattern. It builds a
 * HubGetConnectionOptions carrying an unreachable text, the payload, a HubMessageType and the
 * lookup keys, then asks the agents connection manager for matching connections. It returns early
 * when the result reports none on this EUS instance, and otherwise logs and calls SendAsync on the
 * found connection ids. Lookups are keyed by agent info, by username, or by username plus host
 * name. All customer scoping goes through the CustomerId delegate, which one setter can pin to a
 * fixed value.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;
using BravaTia.EUS.Orchestration.Dependencies.SignalR;
using BravaTia.EUS.Orchestration.Models.SignalR;
using BravaTia.Shared.DI;
using BravaTia.Shared.DIDependencies;
using BravaTia.Shared.DIDependencies.Logging;
using BravaTia.Shared.Models;
using Serilog.Events;

namespace BravaTia.EUS.Hubs
{
    public class AgentsHubMethods : IAgentsHubMethods
    {
        /// <summary>
        /// Single source for connection lookups and for the stored agent state (active project id,
        /// minimum log level) that some commands update.
        /// </summary>
        private readonly IAgentsHubConnectionManager _agentsHubConnectionManager;

        /// <summary>
        /// Hub context for AgentsHub; it lets these methods push to agent connections by id without
        /// being inside a hub invocation.
        /// </summary>
        private IHubContext<AgentsHub> HubContext { get; }
        private IHttpManager HttpManager { get; }
        private ILogger Logger { get; }
        private IConfig Config { get; }
        /// <summary>
        /// A delegate rather than a value: until SetCustomerIdForCurrentInstance runs, every call
        /// re-reads authenticationProvider.CustomerId, so the customer is taken at send time, not
        /// at construction. One command may call it several times, and each call reads afresh.
        /// </summary>
        private Func<string> CustomerId { get; set; }

        public AgentsHubMethods(
            IHubContext<AgentsHub> hubContext,
            ILogger logger,
            IHttpManager httpManager,
            IConfig config,
            IAuthenticationProvider authenticationProvider,
            IAgentsHubConnectionManager agentsHubConnectionManager
        )
        {
            HubContext = hubContext;
            Logger = logger;
            HttpManager = httpManager;
            Config = config;
            _agentsHubConnectionManager = agentsHubConnectionManager;

            // The lambda captures the provider, not its current CustomerId, so the value is read
            // lazily on each invocation.
            CustomerId = () => authenticationProvider.CustomerId;
        }

        #region besides backworkers

        // used by core to register new release. THIS CAN NOT BE MOVED TO BACKWORKER, BECAUSE SIGNALR METHODS HAVE TO BE CALLED DIRECTLY
        public async Task ResumeProcess(IReleasedProcess releasedProcess)
        {
            // releasedProcess is dereferenced here without a null check, so a null argument throws
            // before any lookup; only AgentInfo may be null, and then the host logs as empty.
            Logger.Info(FunctionalPart.SignalR, $"SENDING: Resume process {releasedProcess.ProcessGuid} for customer {CustomerId()}, Host: {releasedProcess.AgentInfo?.HostName}");
            var options = new HubGetConnectionOptions<IReleasedProcess>(
                $"Agent {releasedProcess?.AgentInfo?.HostName}\\{releasedProcess?.AgentInfo?.UserName} for customer {CustomerId()} is unreachable",
                releasedProcess,
                HubMessageType.ResumeProcess,
                releasedProcess?.AgentInfo?.UserName,
                releasedProcess?.AgentInfo?.CustomerId
            );

            // The lookup is by the process's AgentInfo; the options also carry the payload and the
            // ResumeProcess message type, so the manager receives the whole command, not only the
            // keys.
            var connection = await _agentsHubConnectionManager.GetConnectionByClientInfoAndPassMessageToRemoteClientsIfNotFoundLocally(releasedProcess.AgentInfo, options);
            if (!connection.HasConnectionOnThisEusInstance)
                return;

            // Only the first local connection is targeted, so a single connection gets the process
            // even if several match; the client-side handler name is the string ResumeProcess.
            await HubContext.Clients.Client(connection.FirstConnection).SendAsync("ResumeProcess", releasedProcess);
        }

        // used by core to register new release. THIS CAN NOT BE MOVED TO BACKWORKER, BECAUSE SIGNALR METHODS HAVE TO BE CALLED DIRECTLY
        public async Task ShowDocument(IReleasedProcess releasedProcess)
        {
            Logger.Info(FunctionalPart.SignalR,
                $"SENDING: Open folder {releasedProcess.DocumentPath}, process: {releasedProcess.ProcessGuid} for customer {CustomerId()}. Host: {releasedProcess.AgentInfo?.HostName}"
            );
            var options = new HubGetConnectionOptions<IReleasedProcess>(
                $"Agent {releasedProcess?.AgentInfo?.HostName}\\{releasedProcess?.AgentInfo?.UserName} for customer {CustomerId()} is unreachable",
                releasedProcess,
                HubMessageType.ShowDocument,
                releasedProcess?.AgentInfo?.UserName,
                releasedProcess?.AgentInfo?.CustomerId
            );

            // Same agent-info lookup as ResumeProcess; only the message type and the client method
            // name differ.
            var connection = await _agentsHubConnectionManager.GetConnectionByClientInfoAndPassMessageToRemoteClientsIfNotFoundLocally(releasedProcess.AgentInfo, options);
            if (!connection.HasConnectionOnThisEusInstance)
                return;

            // The whole IReleasedProcess goes to a single connection, which gets DocumentPath as
            // part of it.
            await HubContext.Clients.Client(connection.FirstConnection).SendAsync("ShowDocument", releasedProcess);
        }

        // notifies agents about changes in projects on BravaTia LM instance
        public async Task SetActiveProject(int projectId, string userName)
        {
            // The lookup is by username within the current customer, so every connection of that
            // user is a target, not just one.
            var options = new HubGetConnectionOptions<int>(
                "No Agents are running under username " + userName + " for customer " + CustomerId(),
                projectId,
                HubMessageType.SetActiveProject,
                userName,
                CustomerId()
            );
            var connectionCheckResult = await _agentsHubConnectionManager.GetConnectionsByUsernameAndPassMessageToRemoteClientsIfAny(options);


            // Nothing is stored or sent when no matching connection is on this instance, so the
            // active project update below only ever covers local connections.
            if (!connectionCheckResult.HasConnectionOnThisEusInstance)
                return;

            var connectionsIdsString = string.Join(", ", connectionCheckResult.ConnectionIds);
            Logger.Info(FunctionalPart.SignalR, "SENDING: SetActiveProject to customer " + CustomerId(), projectId, connectionsIdsString);

            // The stored active project id for these connections is written before the push, so
            // the stored value changes even if SendAsync then fails; GetActiveProject answers from
            // stored client info rather than by asking an agent.
            await _agentsHubConnectionManager.UpdateActiveProjectIdForConnectedAgents(projectId, userName, CustomerId(), connectionCheckResult.ConnectionIds);

            // ToList materialises the ids for the Clients list overload; every local connection of
            // the user receives the project id.
            await HubContext.Clients.Clients(connectionCheckResult.ConnectionIds.ToList()).SendAsync("SetActiveProject", projectId);
        }

        /// <summary>
        /// Mirrors SetActiveProject but stores nothing; the ArcGisItems payload is only pushed.
        /// </summary>
        public async Task SetArcGisLevel(ArcGisItems arcGisItems, string username)
        {
            var options = new HubGetConnectionOptions<ArcGisItems>(
                "No Agents are running under username " + username + " for customer " + CustomerId(),
                arcGisItems,
                HubMessageType.SetArcGisLevel,
                username,
                CustomerId()
            );
            var connectionCheckResult = await _agentsHubConnectionManager.GetConnectionsByUsernameAndPassMessageToRemoteClientsIfAny(options);

            if (!connectionCheckResult.HasConnectionOnThisEusInstance)
                return;

            var connectionsIdsString = string.Join(", ", connectionCheckResult.ConnectionIds);
            Logger.Info(FunctionalPart.SignalR, "SENDING: SetArcGisLevel to customer " + CustomerId(), arcGisItems.FeatureName, arcGisItems.LocationType, connectionsIdsString);

            // The client method name is SaveArcGisLevel, not SetArcGisLevel; renaming either side
            // alone breaks delivery.
            await HubContext.Clients.Clients(connectionCheckResult.ConnectionIds.ToList()).SendAsync("SaveArcGisLevel", arcGisItems);
        }

        public async Task<ActiveProjectModel> GetActiveProject(string username)
        {
            // Answers from stored client info without messaging an agent; the first matching
            // client's project id and environment variable value are returned.
            var client = await _agentsHubConnectionManager.GetFirstClientInfoForUserAsync(username, CustomerId());
            if (client != null)
            {
                return new ActiveProjectModel() { ActiveProjectId = client.ActiveProjectId, ActiveProjectEnvValue = client.ProjectEnvironmentVariableValue };
            }

            // The local client count only feeds the warning, so a log reader can tell "no agents"
            // apart from "agents without info".
            var localClientsCount = _agentsHubConnectionManager.GetLocalClientsCountForUser(username, CustomerId());
            Logger.Warning(FunctionalPart.SignalR, $"Cannot get active Project - No Agents with Info are running under username {username} for customer {CustomerId()}. \n Connected Agents for user: {localClientsCount}");
            // Fallback when no client info exists: ActiveProjectId -1 and an empty environment
            // value, so callers must treat -1 as no active project rather than expect null or an
            // exception.
            return new ActiveProjectModel() { ActiveProjectId = -1, ActiveProjectEnvValue = string.Empty };
        }

        #endregion

        #region Logging

        public async Task SendLogs(string username)
        {
            // Message and payload are empty strings and the last argument is false, unlike the
            // commands that pass a host name; the client SendLogs handler is called with no
            // argument, so the payload is not sent locally.
            var options = new HubGetConnectionOptions<string>(
                string.Empty,
                string.Empty,
                HubMessageType.SendLogs,
                username,
                CustomerId(),
                false
            );
            var connectionCheckResult = await _agentsHubConnectionManager.GetConnectionsByUsernameAndPassMessageToRemoteClientsIfAny(options);
            if (!connectionCheckResult.HasConnectionOnThisEusInstance)
                return;

            Logger.Info(FunctionalPart.SignalR, "SENDING: SendLogs", connectionCheckResult.ConnectionIds);
            // Every local connection of the user is told to start sending logs;
            // LogWindowHub.OnConnected calls this when a log window registers.
            await HubContext.Clients.Clients(connectionCheckResult.ConnectionIds.ToList()).SendAsync("SendLogs");
        }

        public async Task StopSendingLogs(string username)
        {
            var options = new HubGetConnectionOptions<string>(
                string.Empty,
                string.Empty,
                HubMessageType.StopSendingLogs,
                username,
                CustomerId(),
                false
            );
            var connectionCheckResult = await _agentsHubConnectionManager.GetConnectionsByUsernameAndPassMessageToRemoteClientsIfAny(options);

            if (!connectionCheckResult.HasConnectionOnThisEusInstance)
                return;

            Logger.Info(FunctionalPart.SignalR, "SENDING: StopSendingLogs", connectionCheckResult.ConnectionIds);
            // Counterpart of SendLogs with the same lookup; nothing here records whether sending
            // was started, so a stop goes out even if no start did.
            await HubContext.Clients.Clients(connectionCheckResult.ConnectionIds.ToList()).SendAsync("StopSendingLogs");
        }

        public async Task ChangeAgentMinimumLogLevel(string username, string hostName, LogEventLevel minimumLogEventLevel)
        {
            // these options are used to check else where if connection is on other instance
            var getConnectionOptions = new HubGetConnectionOptions<LogEventLevel>(
                "No Agents are running under username " + username + " for customer " + CustomerId(),
                minimumLogEventLevel,
                HubMessageType.ChangeAgentMinimumLogLevel,
                username,
                CustomerId(),
                hostName
            );

            // The level is stored as its enum name (LogEventLevel.Debug becomes "Debug") before
            // the lookup, so it is recorded even when no matching connection is on this instance
            // and the method returns early.
            await _agentsHubConnectionManager.UpdateAgentMinimumLogLevel(username, CustomerId(), hostName, minimumLogEventLevel.ToString());

            // The lookup narrows by username and host name, so only connections from that machine
            // are changed.
            var connectionCheckResult = await _agentsHubConnectionManager.GetConnectionsByUsernameAndHostNameAndPassMessageToRemoteClientsIfAny(getConnectionOptions);
            if (!connectionCheckResult.HasConnectionOnThisEusInstance)
                return;

            Logger.Info(FunctionalPart.SignalR, "SENDING: ChangeAgentMinimumLogLevel", connectionCheckResult.ConnectionIds);
            // The LogEventLevel itself is the argument, and every matching local connection
            // receives it.
            await HubContext.Clients.Clients(connectionCheckResult.ConnectionIds.ToList()).SendAsync("ChangeAgentMinimumLogLevel", minimumLogEventLevel);
        }

        public async Task OpenAgentLogFilesLocation(string username, string hostName)
        {
            // these options are used to check else where if connection is on other instance
            var options = new HubGetConnectionOptions<string>(
                "No Agents are running under username " + username + " for customer " + CustomerId(),
                string.Empty,
                HubMessageType.OpenAgentLogFilesLocation,
                username,
                CustomerId(),
                hostName
            );
            var connectionCheckResult = await _agentsHubConnectionManager.GetConnectionsByUsernameAndHostNameAndPassMessageToRemoteClientsIfAny(options);
            if (!connectionCheckResult.HasConnectionOnThisEusInstance)
                return;

            Logger.Info(FunctionalPart.SignalR, "SENDING: OpenAgentLogFilesLocation", connectionCheckResult.ConnectionIds);
            // No argument is sent; the client handler needs only the command name.
            await HubContext.Clients.Clients(connectionCheckResult.ConnectionIds.ToList()).SendAsync("OpenAgentLogFilesLocation");
        }

        #endregion

        #region Restart

        public async Task RestartTheAgent(string username, string hostName)
        {
            // these options are used to check else where if connection is on other instance
            var options = new HubGetConnectionOptions<string>(
                "No Agents are running under username " + username + " for customer " + CustomerId(),
                string.Empty,
                HubMessageType.RestartAgent,
                username,
                CustomerId(),
                hostName
            );
            // Only connections matching both this username and host name are targeted, so other
            // machines of the same user are not restarted.
            var connectionCheckResult = await _agentsHubConnectionManager.GetConnectionsByUsernameAndHostNameAndPassMessageToRemoteClientsIfAny(options);
            if (!connectionCheckResult.HasConnectionOnThisEusInstance)
                return;

            Logger.Info(FunctionalPart.SignalR, "SENDING: Restart the Agent", connectionCheckResult.ConnectionIds);
            // The client method is RestartAgent, not RestartTheAgent.
            await HubContext.Clients.Clients(connectionCheckResult.ConnectionIds.ToList()).SendAsync("RestartAgent");
        }

        #endregion

        /// <summary>
        /// The process guid is both the options payload and the argument sent to the client; this
        /// method returns no screenshot itself, it only sends the request.
        /// </summary>
        public async Task GetReleasedProcessScreenshot(string username, string hostName, string processGuid)
        {
            // these options are used to check else where if connection is on other instance
            var options = new HubGetConnectionOptions<string>(
                "No Agents are running under username " + username + " for customer " + CustomerId(),
                processGuid,
                HubMessageType.GetReleasedProcessScreenshot,
                username,
                CustomerId(),
                hostName

            );
            var connectionCheckResult = await _agentsHubConnectionManager.GetConnectionsByUsernameAndHostNameAndPassMessageToRemoteClientsIfAny(options);
            if (!connectionCheckResult.HasConnectionOnThisEusInstance)
                return;

            Logger.Info(FunctionalPart.SignalR, "SENDING: Get released process screenshot", connectionCheckResult.ConnectionIds);
            await HubContext.Clients.Clients(connectionCheckResult.ConnectionIds.ToList()).SendAsync("GetReleasedProcessScreenshot", processGuid);
        }

        public void SetCustomerIdForCurrentInstance(string customerId)
        {
            // Replaces the delegate with a constant, so from then on every command uses this
            // customerId and this instance no longer reads the authentication provider.
            CustomerId = () => customerId;
        }
    }
}
