/*
 * Worker contract with one async, cancellable call that publishes asset events.
 */
namespace BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Workers;

public interface IAssetManagementEventsWorker
{
    Task PublishAssetEventAsync(CancellationToken cancellationToken);
}
