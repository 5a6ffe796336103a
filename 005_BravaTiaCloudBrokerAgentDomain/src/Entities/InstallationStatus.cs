/*
 * JSON model of an installation progress report that uses snake_case field names. Timestamps and
 * the overall status stay plain strings, and per-component results sit in a dictionary keyed by
 * string.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace BravaTia.CloudBrokerAgent.Domain.Entities;

public class InstallationStatus
{
    [JsonPropertyName("started")]
    public string Started { get; set; } = string.Empty;

    [JsonPropertyName("completed")]
    public string Completed { get; set; } = string.Empty;

    [JsonPropertyName("last_updated")]
    public string LastUpdated { get; set; } = string.Empty;

    [JsonPropertyName("overall_status")]
    public string OverallStatus { get; set; } = string.Empty;

    [JsonPropertyName("components")]
    public Dictionary<string, InstallationComponentStatus> Components { get; set; } = new Dictionary<string, InstallationComponentStatus>();
}
