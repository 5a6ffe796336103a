/*
 * Checks a broker hub receiver's connection and, only when the check succeeds, pushes that
 * receiver's buffered messages before answering.
 */
using MediatR;
using BravaTia.CloudBrokerAgent.Application.ConfigRequests.Commands.Buffering;
using BravaTia.CloudBrokerAgent.Application.Common.Services.InternalServices;
using BravaTia.CloudBrokerAgent.Domain.Enums;
using BravaTia.CloudBrokerAgent.Domain.Responses;

namespace BravaTia.CloudBrokerAgent.Application.ConfigRequests.Queries;

public record GetBrokerHubReceiverConnectById(int ReceiverId) : IRequest<BrokerhubreceiverConnectionResponse>;

public class GetBrokerHubReceiverConnectByIdHandler : IRequestHandler<GetBrokerHubReceiverConnectById, BrokerhubreceiverConnectionResponse>
{
    private readonly IBrokerHubConnectorService _brokerHubConnectorService;
    private readonly IMediator _mediator;

    public GetBrokerHubReceiverConnectByIdHandler(IBrokerHubConnectorService brokerHubConnectorService,  IMediator mediator)
    {
        _brokerHubConnectorService = brokerHubConnectorService;
        _mediator = mediator;
    }

    public async Task<BrokerhubreceiverConnectionResponse> Handle(GetBrokerHubReceiverConnectById request, CancellationToken cancellationToken)
    {
        // GetConnectionCheck yields a bool for the receiver id, and both later steps branch on it.
        var retVal = await _brokerHubConnectorService.GetConnectionCheck(request.ReceiverId, cancellationToken);

        if (retVal)
        {
            // The buffer send is awaited before the response is built, so an exception from it
            // propagates instead of a SUCCESS response.
            await _mediator.Send(new SendBufferMessagesByReceiverIdCommand(request.ReceiverId), cancellationToken);
        }

        // A true check maps to SUCCESS and a false one to NOT_FOUND, each with a fixed message.
        return retVal ? new BrokerhubreceiverConnectionResponse(BrokerhubreceiverConnectionStatus.SUCCESS,"Broker Hub connection checked successfully") : new BrokerhubreceiverConnectionResponse(BrokerhubreceiverConnectionStatus.NOT_FOUND,"Broker Hub connection check failed");
    }
}
