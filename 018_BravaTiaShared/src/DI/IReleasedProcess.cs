/*
 * Describes a released process: release type, process id, name and path, release time, document
 * path, vendor, agent, a Guid key, and resumable and screenshot flags.
 */
using System;
using BravaTia.Shared.Models;

namespace BravaTia.Shared.DI;

public interface IReleasedProcess
{
    public ReleaseType ReleaseType { get; }
    public int ProcessId { get; }
    public string ProcessName { get; }
    public string ProcessPath { get; set; }
    public DateTime ReleaseDateTime { get; }
    public string DocumentPath { get; set; }
    public string Vendor { get; }
    public AgentInfo AgentInfo { get; set; }
    public string ProcessGuid { get; set; }
    public bool IsResumable { get; set; }
    public bool HasScreenshot { get; set; }
}
