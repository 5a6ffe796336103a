/*
 * Mutable record of a released process that implements IReleasedProcess and holds its full
 * AgentInfo. Extensions.ToReleasedProcessModel reduces it to a ReleasedProcessModel, dropping
 * ProcessId, ProcessPath and Vendor and keeping only the agent's HostName.
 */
using BravaTia.Shared.DI;
using System;

namespace BravaTia.Shared.Models;

public class ReleasedProcess : IReleasedProcess
{
    public ReleaseType ReleaseType { get; set; }

    public int ProcessId { get; set; }

    public string ProcessName { get; set; }

    public string ProcessPath { get; set; }

    public DateTime ReleaseDateTime { get; set; }

    public string DocumentPath { get; set; }

    public string Vendor { get; set; }

    public AgentInfo AgentInfo { get; set; }

    public string ProcessGuid { get; set; }

    public bool IsResumable { get; set; }

    public bool HasScreenshot { get; set; }

    /// <summary>
    /// The parameterless form leaves every property at its default, so members can be assigned
    /// afterwards.
    /// </summary>
    public ReleasedProcess()
    {
    }

    /// <summary>
    /// The parameter order puts documentPath before processPath, unlike the order of the
    /// properties.
    /// </summary>
    public ReleasedProcess(ReleaseType releaseType, int processId, string processName, DateTime releaseDateTime,
        string documentPath, string processPath, string vendor, AgentInfo agentInfo, bool isResumable,
        string processGuid, bool hasScreenshot)
    {
        ReleaseType = releaseType;
        ProcessId = processId;
        ProcessName = processName;
        ReleaseDateTime = releaseDateTime;
        DocumentPath = documentPath;
        ProcessPath = processPath;
        Vendor = vendor;
        AgentInfo = agentInfo;
        IsResumable = isResumable;
        ProcessGuid = processGuid;
        HasScreenshot = hasScreenshot;
    }
}
