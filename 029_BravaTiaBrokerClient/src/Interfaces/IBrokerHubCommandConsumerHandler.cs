/*
 * Contract for handling one command response, received as a raw string together with its message
 * metadata and a cancellation token.
 */
using Confluent.Kafka;
using BravaTia.BrokerClient.Models.Command;
using BravaTia.BrokerClient.Models.NewBrokerCommand.Response;
using BravaTia.Infrastructure.Messaging.Abstractions.Models;


namespace BravaTia.BrokerClient.Interfaces;

public interface IBrokerHubCommandConsumerHandler
{
    Task HandleCommandResponseAsync(
        string brokerCommandResultResponse,
        BravaTiaMessageMetadata metadata,
        CancellationToken cancellationToken);
}
