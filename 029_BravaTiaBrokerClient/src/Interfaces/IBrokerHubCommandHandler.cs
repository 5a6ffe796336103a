/*
 * Contract for dispatching a command request for a tenant through a set of Kafka producers. There
 * are overloads for the general command request and for the LAC enable, stop-monitoring, asset
 * publish, rule deployment and license file requests. The request's compile-time type picks which
 * overload is called.
 */
using BravaTia.BrokerClient.Models.Command;
using BravaTia.Infrastructure.Messaging.Abstractions.Produce;
using BravaTia.BrokerClient.Models.LAC.DeployLacRulesCommand;
using BravaTia.BrokerClient.Models.NewBrokerCommand.Request;

namespace BravaTia.BrokerClient.Interfaces;

public interface IBrokerHubCommandHandler
{
    Task HandleEventAsync(
       BrokerCommandRequest brokerCommandRequest, string tenantId, IEnumerable<IBravaTiaKafkaProducer> producers);

    Task HandleEventAsync(
       EnableLacRequest brokerCommandRequest, string tenantId, IEnumerable<IBravaTiaKafkaProducer> producers);

    Task HandleEventAsync(
       StopMonitoringLacRequest brokerCommandRequest, string tenantId, IEnumerable<IBravaTiaKafkaProducer> producers);

    Task HandleEventAsync(
       PublishLacAssetRequest brokerCommandRequest, string tenantId, IEnumerable<IBravaTiaKafkaProducer> producers);

    Task HandleEventAsync(
       DeployLicenseFileRequest brokerCommandRequest, string tenantId, IEnumerable<IBravaTiaKafkaProducer> producers);

    Task HandleEventAsync(
       DeployLacRulesCommand brokerCommandRequest, string tenantId, IEnumerable<IBravaTiaKafkaProducer> producers);
}
