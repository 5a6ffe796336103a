/*
 * Names the message kinds used in hub communication, one per kind, except that the last two
 * members are aliases.
 */
namespace BravaTia.Shared.DIDependencies;

public enum HubMessageType
{
    SetAgentDetails,
    ProcessReleased,
    ResumeProcess,
    ShowDocument,
    SendLogs,
    StopSendingLogs,
    ChangeAgentMinimumLogLevel,
    OpenAgentLogFilesLocation,
    RestartAgent,
    GetReleasedProcessScreenshot,
    ShowLog,
    UpdateConnectedAgents,
    DisplayReleasedProcessScreenshot,
    DisplayInformationThatTheReleasedProcessScreenshotWasNotFound,
    UpdateReleasedProcesses,
    ProcessResumed,
    InvokeProjectsUI,
    SetActiveProject,
    SaveArcGisLevel,
    ArcGisLevelSaved,
    PopulateProjectsUI,
    AppManagerForbiddenToRun,
    FreedLicense,
    RequestLicenseRelease,
    SendNotification,
    SwitchToSocketNotifications,
    Client,
    SetArcGisLevel,
    /// <summary>
    /// An alias, not a new value: it equals RestartAgent (8), so neither Enum.ToString nor a switch
    /// can tell the two names apart.
    /// </summary>
    RestartTheAgent = RestartAgent,
    /// <summary>
    /// Likewise equals SendLogs (4).
    /// </summary>
    SendShowLogSettings = SendLogs
}
