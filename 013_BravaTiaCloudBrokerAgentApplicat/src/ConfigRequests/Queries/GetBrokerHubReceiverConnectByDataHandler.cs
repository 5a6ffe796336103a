/*
 * Checks the connection for a receiver described by the request's own DTO fields and, only on
 * success, sends that receiver's buffered messages. The boolean from the connector service decides
 * both whether the buffer command is sent and which status and message are returned.
 */
using MediatR;
using BravaTia.CloudBrokerAgent.Application.Common.Services.InternalServices;
using BravaTia.CloudBrokerAgent.Application.ConfigRequests.Commands.Buffering;
using BravaTia.CloudBrokerAgent.Application.ConfigRequests.Models;
using BravaTia.CloudBrokerAgent.Domain.Enums;
using BravaTia.CloudBrokerAgent.Domain.Responses;

namespace BravaTia.CloudBrokerAgent.Application.ConfigRequests.Queries;

/// <summary>
/// Inherits every BrokerHubReceiverDto member, so a receiver's DTO data travels as the query itself
/// and is passed directly to the connector service.
/// </summary>
public record GetBrokerHubReceiverConnectByData : BrokerHubReceiverDto, IRequest<BrokerhubreceiverConnectionResponse>
{

}

public class GetBrokerHubReceiverConnectByDataHandler : IRequestHandler<GetBrokerHubReceiverConnectByData, BrokerhubreceiverConnectionResponse>
{
    private readonly IBrokerHubConnectorService _brokerHubConnectorService;
    private readonly IMediator _mediator;

    public GetBrokerHubReceiverConnectByDataHandler(IBrokerHubConnectorService brokerHubConnectorService, IMediator mediator)
    {
        _brokerHubConnectorService = brokerHubConnectorService;
        _mediator = mediator;
    }

    public async Task<BrokerhubreceiverConnectionResponse> Handle(GetBrokerHubReceiverConnectByData request, CancellationToken cancellationToken)
    {
        var retVal = await _brokerHubConnectorService.GetConnectionCheck(request, cancellationToken);
        
        if (retVal)
        {
            // Only send buffered messages if receiver ID is available
            if (request.Id != null)
            {
                var bufferedMessages = new SendBufferMessagesByReceiverIdCommand(request.Id.Value);
                // No try/catch surrounds this send, so an exception from the buffer command
                // reaches the caller even though the connection check succeeded.
                await _mediator.Send(bufferedMessages, cancellationToken);
            }
        }

        return retVal ? new BrokerhubreceiverConnectionResponse(BrokerhubreceiverConnectionStatus.Success, "Broker Hub connection checked successfully") : new BrokerhubreceiverConnectionResponse(BrokerhubreceiverConnectionStatus.Failure, "Broker Hub connection check failed");
    }
}
