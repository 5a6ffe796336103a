using BravaTia.Infrastructure.Messaging.Abstractions.Models;

namespace BravaTia.BrokerClient.Interfaces;

/// <summary>
/// Optional second handler of broker command responses, called after the default one.
/// </summary>
public interface IBrokerHubCommandConsumerAdditionalHandler
{
    Task HandleCommandResponseAsync(
        string brokerCommandResultResponse,
        BravaTiaMessageMetadata metadata,
        CancellationToken cancellationToken);
}
