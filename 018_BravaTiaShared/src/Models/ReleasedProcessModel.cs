/*
 * Flattened view of a released process that carries the agent's host name instead of a full
 * AgentInfo.
 */
namespace BravaTia.Shared.Models;

public class ReleasedProcessModel
{
    public ReleaseType ReleaseType { get; set; }

    public string ProcessName { get; set; }

    public string DocumentPath { get; set; }

    /// <summary>
    /// Get-only, so the release time is fixed once the constructor sets it.
    /// </summary>
    public DateTime ReleaseDateTime { get; }

    public string ProcessGuid { get; set; }

    public bool IsResumable { get; set; }

    public string HostName { get; set; }
    public bool HasScreenshot { get; set; }

    /// <summary>
    /// Takes processGuid first, matching the argument order used by ToReleasedProcessModel.
    /// </summary>
    public ReleasedProcessModel(string processGuid, string processName, string documentPath, DateTime releaseDateTime,
        ReleaseType releaseType, bool isResumable, string hostName, bool hasScreenshot)
    {
        ProcessGuid = processGuid;
        ProcessName = processName;
        DocumentPath = documentPath;
        ReleaseDateTime = releaseDateTime;
        ReleaseType = releaseType;
        IsResumable = isResumable;
        HostName = hostName;
        HasScreenshot = hasScreenshot;
    }
}
