/*
 * JSON model of a prerequisite check report with snake_case field names. The timestamp and overall
 * status stay strings, and component results are keyed by string.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace BravaTia.CloudBrokerAgent.Domain.Entities;

public class PrerequisiteStatus
{
    [JsonPropertyName("timestamp")]
    public string Timestamp { get; set; } = string.Empty;

    [JsonPropertyName("overall_status")] 
    public string OverallStatus { get; set; } = string.Empty;

    [JsonPropertyName("components")]
    public Dictionary<string, ComponentStatus> Components { get; set; } = new Dictionary<string, ComponentStatus>();
}
