/*
 * Wraps the plugin record list, which starts empty rather than null.
 */
using System.Text.Json.Serialization;

namespace CloudBrokerAgentUI.Core.Models;

public class PluginsRecordsResponse
{
    [JsonPropertyName("pluginsRecords")]
    public List<PluginsRecord> PluginsRecords { get; set; } = new List<PluginsRecord>();
}
