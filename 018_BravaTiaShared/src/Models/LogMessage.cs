/*
 * Serializes a log line and an optional host as log and hostName.
 */
using Newtonsoft.Json;

namespace BravaTia.Shared.Models;

public class LogMessage
{
    [JsonProperty("log")]
    public string Log { get; set; }

    [JsonProperty("hostName")]
    public string? HostName { get; set; }
}
