/*
 * Async, cancellable contract that acts on a stop-monitoring LAC request for one tenant.
 */
using BravaTia.BrokerClient.Models.NewBrokerCommand.Request;

namespace BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Workers;

public interface IPluginsLACCommandWorker
{
    Task StopMonitoringAsync(StopMonitoringLacRequest stopMonitoringLacRequest, string tenantId,
        CancellationToken cancellationToken);
}
