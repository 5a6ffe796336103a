/*
 * Answers a mediator query that asks whether a broker hub receiver, given as its stored DTO, can
 * be reached. The handler passes the receiver and the cancellation token to the connector
 * service's connection check and turns the boolean it returns into a status with a fixed message.
 */
using BravaTia.CloudBrokerAgent.Application.Common.Services.InternalServices;
using BravaTia.CloudBrokerAgent.Application.ConfigRequests.Models;
using BravaTia.CloudBrokerAgent.Domain.Enums;

namespace BravaTia.CloudBrokerAgent.Application.ConfigRequests.Queries;

/// <summary>
/// Checks the connection to a receiver as it is stored, for the receivers list.
/// </summary>
public record GetBrokerhubReceiverConnectionUsingDto(BrokerHubReceiverDto Receiver) : IRequest<BrokerhubReceiverConnectionState>;

public record BrokerhubReceiverConnectionState(BrokerhubreceiverConnectionStatus ConnectionState, string Message);

public class GetBrokerhubReceiverConnectionUsingDtoHandler(IBrokerHubConnectorService brokerHubConnectorService)
    : IRequestHandler<GetBrokerhubReceiverConnectionUsingDto, BrokerhubReceiverConnectionState>
{
    public async Task<BrokerhubReceiverConnectionState> Handle(GetBrokerhubReceiverConnectionUsingDto request, CancellationToken cancellationToken)
    {
        // Only true or false comes back, so every failure gets the same message; an exception
        // thrown by the service is not caught here and reaches the sender.
        return await brokerHubConnectorService.GetConnectionCheck(request.Receiver, cancellationToken)
            ? new BrokerhubReceiverConnectionState(BrokerhubreceiverConnectionStatus.Ok, "Broker Hub connection checked successfully")
            : new BrokerhubReceiverConnectionState(BrokerhubreceiverConnectionStatus.Failed, "Broker Hub connection check failed");
    }
}
