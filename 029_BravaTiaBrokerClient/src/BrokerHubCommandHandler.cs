using Confluent.Kafka;
using BravaTia.BrokerClient.Interfaces;
using BravaTia.BrokerClient.Models.Command;
using BravaTia.BrokerClient.Models.LAC.DeployLacRulesCommand;
using BravaTia.BrokerClient.Models.NewBrokerCommand.Request;
using BravaTia.Infrastructure.Messaging.Abstractions.Extensions;
using BravaTia.Infrastructure.Messaging.Abstractions.Produce;
using BravaTia.Infrastructure.Messaging.Produce;

namespace BravaTia.BrokerClient;

/// <summary>
/// Publishes broker commands to the request topic; each overload differs only in the command type
/// sent.
/// </summary>
public class BrokerHubCommandHandler : IBrokerHubCommandHandler
{
    #region IBrokerHubCommandHandler Members

    public async Task HandleEventAsync(BrokerCommandRequest brokerCommand, string tenantId,
        IEnumerable<IBravaTiaKafkaProducer> producers)
    {
        // Must equal the Identifier given to the producer in BrokerClientInitializer, otherwise
        // the lookup finds no producer.
        var producer = producers.GetByIdentifier("BrokerCommandsRequestPublisher");
        //partitionKey should be a unique user identifier, in order ensure all messages for the user is delivered in right order.
        var result = await producer.ProduceAsync(brokerCommand, tenantId);

        // Turns a failed delivery into an exception for the caller.
        result.ThrowIfFailed();
    }

    public async Task HandleEventAsync(EnableLacRequest brokerCommand, string tenantId,
        IEnumerable<IBravaTiaKafkaProducer> producers)
    {
        var producer = producers.GetByIdentifier("BrokerCommandsRequestPublisher");
        //partitionKey should be a unique user identifier, in order ensure all messages for the user is delivered in right order.
        var result = await producer.ProduceAsync(brokerCommand, tenantId);

        result.ThrowIfFailed();
    }

    public async Task HandleEventAsync(PublishLacAssetRequest brokerCommand, string tenantId,
        IEnumerable<IBravaTiaKafkaProducer> producers)
    {
        var producer = producers.GetByIdentifier("BrokerCommandsRequestPublisher");
        //partitionKey should be a unique user identifier, in order ensure all messages for the user is delivered in right order.
        var result = await producer.ProduceAsync(brokerCommand, tenantId);

        result.ThrowIfFailed();
    }

    public async Task HandleEventAsync(StopMonitoringLacRequest brokerCommand, string tenantId,
        IEnumerable<IBravaTiaKafkaProducer> producers)
    {
        var producer = producers.GetByIdentifier("BrokerCommandsRequestPublisher");
        //partitionKey should be a unique user identifier, in order ensure all messages for the user is delivered in right order.
        var result = await producer.ProduceAsync(brokerCommand, tenantId);

        result.ThrowIfFailed();
    }

    public async Task HandleEventAsync(DeployLicenseFileRequest brokerCommand, string tenantId,
        IEnumerable<IBravaTiaKafkaProducer> producers)
    {
        var producer = producers.GetByIdentifier("BrokerCommandsRequestPublisher");
        //partitionKey should be a unique user identifier, in order ensure all messages for the user is delivered in right order.
        var result = await producer.ProduceAsync(brokerCommand, tenantId);

        result.ThrowIfFailed();
    }

    public async Task HandleEventAsync(DeployLacRulesCommand brokerCommand, string tenantId,
        IEnumerable<IBravaTiaKafkaProducer> producers)
    {
        var producer = producers.GetByIdentifier("BrokerCommandsRequestPublisher");
        //partitionKey should be a unique user identifier, in order ensure all messages for the user is delivered in right order.
        var result = await producer.ProduceAsync(brokerCommand, tenantId);

        result.ThrowIfFailed();
    }

    #endregion
}
