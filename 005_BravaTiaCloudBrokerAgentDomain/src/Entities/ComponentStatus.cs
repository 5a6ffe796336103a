using System.Text.Json.Serialization;

namespace BravaTia.CloudBrokerAgent.Domain.Entities;

/// <summary>
/// State of one prerequisite component.
/// </summary>
public class ComponentStatus
{
    [JsonPropertyName("status")]
    public string Status { get; set; } = string.Empty;

    [JsonPropertyName("message")]
    public string Message { get; set; } = string.Empty;
}

/// <summary>
/// Installation state of one prerequisite component.
/// </summary>
public class InstallationComponentStatus : ComponentStatus
{
}
