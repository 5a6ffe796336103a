/*
 * Carries a sync status, last update time and message under camelCase JSON names;
 * PluginsRecord.Status uses this class.
 */
using BravaTia.CloudBrokerAgent.Domain.Enums;
using System.Text.Json.Serialization;

namespace CloudBrokerAgentUI.Core.Models;

public class ScanStatus
{
    [JsonPropertyName("status")]
    public SyncStatus Status { get; set; }

    [JsonPropertyName("lastUpdate")]
    public DateTime LastUpdate { get; set; }

    [JsonPropertyName("message")]
    public string Message { get; set; }
}
