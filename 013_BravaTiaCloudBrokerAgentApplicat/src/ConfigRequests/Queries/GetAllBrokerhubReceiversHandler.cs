/*
 * Returns every stored broker hub receiver as a DTO with a live connection state and message
 * added. Receivers are read from the persistor service and mapped with AutoMapper. A connection
 * request built from each DTO is then sent through MediatR one at a time, and each is awaited
 * before the next, so the total time grows with the number of receivers.
 */
using AutoMapper;
using MediatR;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.ConfigRequests.Models;
using BravaTia.CloudBrokerAgent.Helpers;

namespace BravaTia.CloudBrokerAgent.Application.ConfigRequests.Queries;

public record GetAllBrokerhubReceiversRequest : IRequest<List<BrokerHubReceiverDto>>
{
}

public class GetAllBrokerhubReceiversHandler : IRequestHandler<GetAllBrokerhubReceiversRequest, List<BrokerHubReceiverDto>>
{
    private readonly IPersistorService _persistorService;
    private readonly IMapper _mapper;
    private readonly IMediator _mediator;

    public GetAllBrokerhubReceiversHandler(IPersistorService persistorService, IMapper mapper, IMediator mediator)
    {
        _persistorService = persistorService;
        _mapper = mapper;
        _mediator = mediator;
    }

    public async Task<List<BrokerHubReceiverDto>> Handle(GetAllBrokerhubReceiversRequest request, CancellationToken cancellationToken)
    {
        var receivers = _persistorService.GetBrokerHubReceivers();

        var result = _mapper.Map<List<BrokerHubReceiverDto>>(receivers);

        // A null mapping result is returned as null and an empty list as empty, and no connection
        // requests are sent.
        if (result == null || result.Count <= 0)
            return result;
        
        // Get connection status for each receiver
        foreach (var receiver in result)
        {
            try
            {
                var sendBwConfigCommand = new GetBrokerhubReceiverConnectionUsingDto(receiver);
                
                var connectionResponse = await _mediator.Send(sendBwConfigCommand, cancellationToken);
                // The response's enum state is stored as its name string, so it shares a field
                // with the literal Error set on failure.
                receiver.ConnectionState = connectionResponse.ConnectionState.ToString();
                receiver.ConnectionMessage = connectionResponse.Message;
            }
            catch (Exception ex)
            {
                // Mark as error and continue with other receivers
                receiver.ConnectionState = "Error";
                receiver.ConnectionMessage = ex.Message;
            }
        }

        return result;
    }
}
