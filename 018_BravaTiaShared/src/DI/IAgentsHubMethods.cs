/*
 * Declares the agent-facing operations: resuming a released process or showing its document,
 * setting the active project and ArcGIS level, streaming logs and changing their level, opening
 * log files, restarting, and requesting screenshots. Most calls are addressed by user name and
 * often by host name.
 */
using System.Threading.Tasks;
using BravaTia.Shared.Models;
using Serilog.Events;

namespace BravaTia.Shared.DI;

public interface IAgentsHubMethods
{
    Task ResumeProcess(IReleasedProcess releasedProcess);
    Task SetActiveProject(int projectId, string userName);
    Task SetArcGisLevel(ArcGisItems arcGisItemsList, string username);
    Task<ActiveProjectModel> GetActiveProject(string username);
    Task ShowDocument(IReleasedProcess foundProcess);
    Task SendLogs(string username);
    Task StopSendingLogs(string username);
    Task ChangeAgentMinimumLogLevel(string username, string hostName, LogEventLevel minimumLogEventLevel);
    Task OpenAgentLogFilesLocation(string username, string hostName);
    Task RestartTheAgent(string username, string hostName);
    Task GetReleasedProcessScreenshot(string username, string hostName, string processGuid);
    /// <summary>
    /// The only synchronous member here, returning no task.
    /// </summary>
    void SetCustomerIdForCurrentInstance(string customerId);
}
