/*
 * Wraps a list of plugin records for a response.
 */
using BravaTia.CloudBrokerAgent.Application.Common.Models;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
public class PluginsRecordsResponseDto
{
    /// <summary>
    /// Defaults to an empty array, so an unset list serializes as [] and not null.
    /// </summary>
    public IEnumerable<PluginRecordDto> PluginsRecords { get; set; } = Array.Empty<PluginRecordDto>();
}
