/*
 * Pairs an agent host name with an optional logs path, serialized by Newtonsoft.Json under the
 * names hostName and logsPath.
 */
using Newtonsoft.Json;

namespace BravaTia.Shared.Models;

public class AgentInformationWithHostnameAndLogsPath
{
    [JsonProperty("hostName")]
    public string HostName { get; set; }

    [JsonProperty("logsPath")]
    public string? LogsPath { get; set; }

    public AgentInformationWithHostnameAndLogsPath(string hostName, string? logsPath)
    {
        HostName = hostName;
        LogsPath = logsPath;
    }
}
