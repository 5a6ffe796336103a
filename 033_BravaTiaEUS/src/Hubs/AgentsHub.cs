/*
 * A SignalR hub that agents call into, passing their events on to the rest of the server. Almost
 * every method first looks up the caller's AgentInfo in the agents connection manager by
 * connection ID, and that entry only exists after SetAgentDetails has stored it. Data then goes
 * out through four paths: the processes repository stores released-process records, the push
 * notification service alerts the user's UI, the log window and personal dashboard hub methods
 * forward output to the UI, and the Redis publisher spreads process changes to other instances.
 * Replies to the agent itself go back through Clients.Caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;
using BravaTia.EUS.Orchestration.Dependencies.Redis;
using BravaTia.EUS.Orchestration.Dependencies.SignalR;
using BravaTia.PushNotifications.Service.Infrastructure;
using BravaTia.Shared.Domain;
using BravaTia.Shared.DI;
using BravaTia.Shared.Models;
using BravaTia.Shared.DIDependencies.Logging;

namespace BravaTia.EUS.Hubs
{
    /// <summary>
    /// A hub instance is created per invocation, so nothing is kept in its own fields between
    /// calls; per-agent state lives in the connection manager and the repository.
    /// </summary>
    public class AgentsHub : Hub
    {
        private ILogger Logger { get; }

        private IConfig Config { get; }

        private IProcessesRepository ProcessesRepository { get; }

        private readonly IPushNotificationService _pushNotificationService;

        private readonly IPushNotificationPayloadService _pushNotificationPayloadService;

        /// <summary>
        /// Has a setter, but in the shown code only the constructor assigns it.
        /// </summary>
        private IProjectManager ProjectManager { get; set; }

        /// <summary>
        /// Maps connection IDs to the AgentInfo each agent reported; it is the source of user name
        /// and, in cloud mode, customer ID for every call.
        /// </summary>
        private readonly IAgentsHubConnectionManager _agentsHubConnectionManager;

        private readonly ILogWindowHubMethods _logWindowHubMethods;
        
        private readonly ILogWindowHubConnectionManager _logWindowHubConnectionManager;

        private readonly IAgentsHubMethods _agentsHubMethods;

        private readonly IPersonalDashboardAgentActionsHubMethods _personalDashboardAgentActionsHubMethods;
        
        private readonly IRedisProcessesPublisher _redisProcessesPublisher;

        /// <summary>
        /// All collaborators come from dependency injection and are stored as given, with no null
        /// checks.
        /// </summary>
        public AgentsHub(
            ILogger logger,
            IConfig config,
            IProcessesRepository processesRepository,
            IPushNotificationService pushNotificationService,
            IPushNotificationPayloadService pushNotificationPayloadService,
            IProjectManager projectManager,
            IAgentsHubConnectionManager agentsHubConnectionManager,
            ILogWindowHubMethods logWindowHubMethods,
            ILogWindowHubConnectionManager logWindowHubConnectionManager,
            IAgentsHubMethods agentsHubMethods,
            IPersonalDashboardAgentActionsHubMethods personalDashboardAgentActionsHubMethods,
            IRedisProcessesPublisher redisProcessesPublisher)
        {
            Logger = logger;
            Config = config;
            ProcessesRepository = processesRepository;
            _pushNotificationService = pushNotificationService;
            _pushNotificationPayloadService = pushNotificationPayloadService;
            ProjectManager = projectManager;
            _agentsHubConnectionManager = agentsHubConnectionManager;
            _logWindowHubMethods = logWindowHubMethods;
            _logWindowHubConnectionManager = logWindowHubConnectionManager;
            _agentsHubMethods = agentsHubMethods;
            _personalDashboardAgentActionsHubMethods = personalDashboardAgentActionsHubMethods;
            _redisProcessesPublisher = redisProcessesPublisher;
        }

        public override Task OnConnectedAsync()
        {
            // The connection is registered before the agent has sent any details, so until
            // SetAgentDetails arrives, lookups for this connection find no user name or customer.
            var agentsLocalReport = _agentsHubConnectionManager.OnConnectedAsync(Context.ConnectionId);
            Logger.Info(FunctionalPart.SignalR, "Agent connected:", Context.ConnectionId);
            Logger.Info(FunctionalPart.SignalR, "Total connected Agents:", agentsLocalReport.ConnectionsCount);
            return base.OnConnectedAsync();
        }

        public override async Task OnDisconnectedAsync(Exception exception)
        {
            // The info must be read before the manager's OnDisconnectedAsync runs, because that
            // call removes the connection's entry and the log window update below needs the
            // captured user and customer.
            var agentInfo = _agentsHubConnectionManager.GetLocalConnectedClientInfo(Context.ConnectionId);
            Logger.Warning(FunctionalPart.SignalR, "Agent disconnected:", Context.ConnectionId, agentInfo, exception?.Message);
            await _agentsHubConnectionManager.OnDisconnectedAsync(Context.ConnectionId);
            await _logWindowHubMethods.UpdateConnectedAgents(agentInfo!.UserName, agentInfo.CustomerId);
            await base.OnDisconnectedAsync(exception);
        }

        /// <summary>
        /// The order matters: the info is stored first so that GetCustomerId and the two helper
        /// steps can see it. The log window's agent list is then refreshed, the agent is told to
        /// stream logs if a log window is already open, and finally any released processes recorded
        /// for this agent are re-sent to it.
        /// </summary>
        public async Task SetAgentDetails(AgentInfo agentInfo)
        {
            Logger.Info(FunctionalPart.SignalR, "RECEIVED: Agent details", Context.ConnectionId, agentInfo.UserName + "  " + agentInfo.IpAddress,
                $"customerId = {agentInfo.CustomerId}, Active projectId = {agentInfo.ActiveProjectId} {agentInfo.ProjectEnvironmentVariableValue}");
            await _agentsHubConnectionManager.UpdateConnectedClientInfo(Context.ConnectionId, agentInfo);

            await _logWindowHubMethods.UpdateConnectedAgents(
                agentInfo.UserName,
                agentInfo.CustomerId); //To update agent connection on LogWindow's AttachDialog too

            await SendCommandToSendLogsToAgentIfUIIsConnected(agentInfo);
            
            await SynchronizeTheReleasedProcessesWithTheAgent(agentInfo);
        }

        public async Task ProcessReleased(ReleasedProcess releasedProcess)
        {
            // When the server knows this connection, its stored AgentInfo replaces whatever the
            // agent put in the payload; the payload's own AgentInfo is used only if the lookup
            // returns null.
            var agentInfo = _agentsHubConnectionManager.GetLocalConnectedClientInfo(Context.ConnectionId);
            releasedProcess.AgentInfo = agentInfo ?? releasedProcess.AgentInfo;
            string userName = agentInfo?.UserName;
            Logger.Info(FunctionalPart.SignalR,"RECEIVED: Process released for customer " + GetCustomerId(), 
                Context.ConnectionId, 
                $"{releasedProcess.ProcessName} [{releasedProcess.ProcessId}], {releasedProcess.ProcessGuid}, {releasedProcess.DocumentPath}",
                releasedProcess.AgentInfo?.CustomerId);
            
            // The customer ID comes from GetCustomerId. In cloud mode it is correct only if
            // SetAgentDetails has already run for this connection.
            await ProcessesRepository.AddReleasedProcess(releasedProcess, GetCustomerId());

            // A UI push needs a target user, so no notification is sent while the connection has
            // no known user name; the process is still stored above.
            if (!string.IsNullOrEmpty(userName))
            {
                await _pushNotificationService.ProcessUINotification(_pushNotificationPayloadService.GetProcessReleasedNotificationPayload(releasedProcess, userName), GetCustomerId());
            }
        }

        /// <summary>
        /// A bulk form of ProcessReleased: every item is stamped with the same looked-up AgentInfo
        /// and added one at a time, with no push notifications. An empty list only logs.
        /// </summary>
        public async Task UpdateReleasedProcesses(List<ReleasedProcess> releasedProcesses)
        {
            Logger.Info(FunctionalPart.SignalR, "RECEIVED: Update released processes for customer " + GetCustomerId(), Context.ConnectionId);
            
            var agentInfo = _agentsHubConnectionManager.GetLocalConnectedClientInfo(Context.ConnectionId);
            foreach (var releasedProcess in releasedProcesses)
            {
                releasedProcess.AgentInfo = agentInfo ?? releasedProcess.AgentInfo;
                await ProcessesRepository.AddReleasedProcess(releasedProcess, GetCustomerId());
            }
        }

        public async Task ProcessResumed(string processGuid)
        {
            // Null or empty GUIDs are logged as errors and never reach the repository.
            if (string.IsNullOrEmpty(processGuid))
            {
                Logger.Error(FunctionalPart.SignalR, "RECEIVED: Process resumed with null processGuid for customer " + GetCustomerId(), Context.ConnectionId);
                return;
            }
            
            Logger.Info(FunctionalPart.SignalR, "RECEIVED: Process resumed for customer " + GetCustomerId(), Context.ConnectionId, processGuid);

            // Resuming a process removes its released record, so it is no longer included when
            // SetAgentDetails syncs released processes back to the agent.
            await ProcessesRepository.RemoveReleasedProcess(processGuid, GetCustomerId());
        }

        public async Task InvokeProjectsUI()
        {
            Logger.Info(FunctionalPart.SignalR, "RECEIVED: InvokeProjectsUI for customer " + GetCustomerId(), Context.ConnectionId);
            
            // Without stored info there is no user to notify, so the call ends here. This happens,
            // for example, when the agent reconnected and has not re-sent its details.
            var localAgentInfo = _agentsHubConnectionManager.GetLocalConnectedClientInfo(Context.ConnectionId);
            if(localAgentInfo == null)
            {
                Logger.Warning(FunctionalPart.SignalR, "Failed InvokeProjectsUI. Agent Info is null. Agent just reconnected?");
                return;
            }
            string name = localAgentInfo.UserName;
            int id = localAgentInfo.ActiveProjectId;
            
            // In cloud mode the active project name is always null. Otherwise the user's projects
            // are fetched and the one whose Id equals ActiveProjectId is chosen. Each
            // null-conditional step lets a missing response, missing list or missing match produce
            // null; for example, ActiveProjectId 7 with no project 7 in the list gives null.
            var activeProject = Config.IsCloudMode
                ? null
                : (await ProjectManager.GetProjects(name))?.Data?.Data?.Find(p => p.Id == id)?.Name;
            
            Logger.Info(FunctionalPart.SignalR, "Trying to send external push notification to user: " + name + " for customer " + GetCustomerId(), Context.ConnectionId);
            await _pushNotificationService.ProcessUINotification(_pushNotificationPayloadService.GetInvokeProjectsUINotificationPayload(activeProject, name), GetCustomerId());
        }
        
        /// <summary>
        /// Records the agent's newly chosen active project and environment value on its stored
        /// connection info.
        /// </summary>
        public void PopulateProjectsUI(ActiveProjectModel activeProjectModel)
        {
            Logger.Info(FunctionalPart.SignalR, "RECEIVED: PopulateProjectsUI for customer " + GetCustomerId(), Context.ConnectionId, activeProjectModel.ActiveProjectId, activeProjectModel.ActiveProjectEnvValue);
            
            var agentInfo = _agentsHubConnectionManager.GetLocalConnectedClientInfo(Context.ConnectionId);
            if (agentInfo == null)
            {
                Logger.Warning(FunctionalPart.SignalR, "Failed PopulateProjectsUI. Agent Info is null. Agent just reconnected?");
                return;
            }
            
            Logger.Info(FunctionalPart.SignalR, "Setting Active Project for customer " + GetCustomerId(),  agentInfo.UserName, activeProjectModel.ActiveProjectId, activeProjectModel.ActiveProjectEnvValue);
            // These assignments change the object returned by the lookup, and the update call
            // below then writes it back under the same connection ID.
            agentInfo.ActiveProjectId = activeProjectModel.ActiveProjectId;
            agentInfo.ProjectEnvironmentVariableValue = activeProjectModel.ActiveProjectEnvValue;
            _agentsHubConnectionManager.UpdateConnectedClientInfo(Context.ConnectionId, agentInfo);
        }
        
        /// <summary>
        /// Only logs the saved feature name; nothing is stored or forwarded.
        /// </summary>
        public void ArcGisLevelSaved(ArcGisItems arcGisItems)
        {
            Logger.Info(FunctionalPart.SignalR, "RECEIVED: ArcGisLevelSaved for customer: " + GetCustomerId(), Context.ConnectionId, arcGisItems.FeatureName);
        }

        public async Task AppManagerForbiddenToRun(ForbiddenToRunModel forbiddenToRunModel)
        {
            // The user name can be null here, and the two log lines below still run in that case;
            // only the push is skipped.
            string userName = _agentsHubConnectionManager.GetLocalConnectedClientInfo(Context.ConnectionId)?.UserName;
            Logger.Info(FunctionalPart.SignalR, "App manager forbidden to run for user: " + userName + " for customer: " + GetCustomerId(), Context.ConnectionId);
            Logger.Info(FunctionalPart.SignalR, "Trying to send external push notification to user: " + userName + " for customer " + GetCustomerId(), Context.ConnectionId, forbiddenToRunModel.CheckOutMessage);
            
            if(!string.IsNullOrEmpty(userName))
                await _pushNotificationService.ProcessUINotification(_pushNotificationPayloadService.GetForbiddenToRunNotificationPayload(forbiddenToRunModel, userName), GetCustomerId());
        }
        
        public async Task FreedLicense(List<FreedLicense> licenses)
        {
            // Everything is inside the try block, so an exception from one license's payload or
            // push stops the loop for the remaining licenses. It is logged and not sent back to
            // the agent.
            try
            {
                string userName = _agentsHubConnectionManager.GetLocalConnectedClientInfo(Context.ConnectionId)?.UserName;
                Logger.Info(FunctionalPart.SignalR, $"Received freed license message. ${licenses.Count} have been freed for user: {userName} for customer {GetCustomerId()}, {Context.ConnectionId}");
                // With no known user there is nobody to notify, so no license in the list is
                // processed.
                if (string.IsNullOrEmpty(userName))
                {
                    return;
                }

                // Each freed license gets its own push notification, sent one after another in
                // list order.
                foreach (FreedLicense freedLicense in licenses)
                {
                    Logger.Info(FunctionalPart.SignalR, $"Sending notification to {userName} (customer {GetCustomerId()}) regarding {freedLicense.LicenseName} license for {freedLicense.Vendor} vendor released on {freedLicense.AvailableTimeUtc}.");
                    await _pushNotificationService.ProcessUINotification(_pushNotificationPayloadService.GetFreedLicenseNotificationPayload(freedLicense, userName), GetCustomerId());
                }
            }
            catch (Exception e)
            {
                Logger.Error(FunctionalPart.SignalR, $"Failed to create push notification payload for FreedLicense notification. CustomerId: {GetCustomerId()}, Error: {e}");
            }
        }

        public void ShowLog(string log)
        {
            // Logged at debug level, since agents can send log lines often.
            Logger.Debug(FunctionalPart.SignalR, "RECEIVED: Agent " + Context.ConnectionId + " log:", log);
            var agentInfo = _agentsHubConnectionManager.GetLocalConnectedClientInfo(Context.ConnectionId);
            // Log lines from a connection with no stored info are dropped, because the log window
            // routes output by user name, customer and host name.
            if (agentInfo != null)
            {
                _logWindowHubMethods.ShowLog(log, agentInfo.UserName, GetCustomerId(), agentInfo.HostName);
            }
        }

        public async Task DisplayReleasedProcessScreenshot(ReleasedProcessScreenshot screenshot)
        {
            var agentInfo = _agentsHubConnectionManager.GetLocalConnectedClientInfo(Context.ConnectionId);
            if (agentInfo != null)
            {
                // The screenshot reaches only the dashboard of the user who owns this agent
                // connection.
                await _personalDashboardAgentActionsHubMethods.DisplayReleasedProcessScreenshot(screenshot, agentInfo.UserName, GetCustomerId());
            }
        }
        
        public async Task DisplayInformationThatTheReleasedProcessScreenshotWasNotFound(string processGuid)
        {
            Logger.Info(FunctionalPart.SignalR, "No screenshot of the released process was found. The user probably deleted the screenshot manually");

            // The dashboard message depends on knowing the agent, but the Redis update below runs
            // either way.
            var agentInfo = _agentsHubConnectionManager.GetLocalConnectedClientInfo(Context.ConnectionId);
            if (agentInfo != null)
            {
                await _personalDashboardAgentActionsHubMethods.DisplayInformationThatTheReleasedProcessScreenshotWasNotFound(processGuid, agentInfo.UserName, GetCustomerId());
            }

            // update properties at personal dashboard Redis-related processes data structure to reflect real time changes
            var releasedProcess = ProcessesRepository.GetReleasedProcesses((k, p) => p.ProcessGuid == processGuid).FirstOrDefault();
            // Only the first released process with a matching GUID is changed. Its HasScreenshot
            // flag is cleared on the object returned by the repository, and it is then published.
            // The customer ID comes from that process's own AgentInfo, not from GetCustomerId.
            if (releasedProcess != null)
            {
                releasedProcess.HasScreenshot = false;
                await _redisProcessesPublisher.TryPublishToUpdateTheHasScreenshotProperty(releasedProcess, releasedProcess.AgentInfo.CustomerId);
            }
        }

        /// <summary>
        /// Covers the case where the UI opened the log window before this agent connected: the
        /// window is waiting, and without this command the agent would not know to start sending
        /// logs.
        /// </summary>
        private async Task SendCommandToSendLogsToAgentIfUIIsConnected(AgentInfo agentInfo)
        {
            // Before the agent was connected notify him that UI is already connected and waitin for logs.
            var isLogWindowConnected = await _logWindowHubConnectionManager.HasConnectionAsync(agentInfo.UserName, agentInfo.CustomerId);
            
            if (isLogWindowConnected)
            {
                // Sends the SendLogs command to this agent only, with no arguments; the agent is
                // then expected to call ShowLog.
                await Clients.Caller.SendAsync("SendLogs");
            }
        }
        
        /// <summary>
        /// Released-process records stay in the repository while the agent is disconnected. Sending
        /// them back on every SetAgentDetails brings the agent's view into line with the server's.
        /// </summary>
        private async Task SynchronizeTheReleasedProcessesWithTheAgent(AgentInfo agentInfo)
        {
            // Actions forbidden for the agent can happen when the there is no communication with the agent, e.g. The agent lost connection to EUS. Then this method must sync it
            var releasedProcesses =  ProcessesRepository.GetReleasedProcesses((key, process) => (process.AgentInfo)?.Equals(agentInfo) == true);

            // The full list of matches is sent in one UpdateReleasedProcesses call, and only when
            // at least one match exists.
            if (releasedProcesses.Any())
            {
                await Clients.Caller.SendAsync("UpdateReleasedProcesses", releasedProcesses);
            }
        }

        /// <summary>
        /// GetCustomerId
        /// For every request that comes from AGENT a connectionId is stored in our memory.
        /// If SignalR is used to Redis pub/sub, connectionId is also passed (e.g. Proj added msg) from one instance to another.
        /// If Redis pub/sub is not used connectionId is used to fetch customerId/user information from memory.
        /// Next access to AgentsHubConnectionManager is implemented by default for all hubs. But other hubs can be serving UI and only setting customer id for specific request.
        /// </summary>
        private string GetCustomerId()
        {
            // In cloud mode the customer comes from this connection's stored info. If none is
            // stored, a fixed error text is returned instead of null, and that text is what then
            // reaches the repository calls, notifications and log messages.
            if (Config.IsCloudMode)
            {
                return this._agentsHubConnectionManager.GetLocalConnectedClientInfo(Context.ConnectionId)?.CustomerId ?? "!!Error: Could not retrieve customerId from Agent Hub Connection details, probably because Agent has not sent its details yet!!";
            }

            // Outside cloud mode one instance serves a single customer, so the configured value is
            // used for every connection.
            return Config.CustomerId;
        }
    }
}
