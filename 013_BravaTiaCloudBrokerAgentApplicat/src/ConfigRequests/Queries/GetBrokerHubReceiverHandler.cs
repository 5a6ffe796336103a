/*
 * Loads one broker hub receiver by id from the persistor service and returns it mapped to a
 * BrokerHubReceiverDto.
 */
using AutoMapper;
using MediatR;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.ConfigRequests.Models;

namespace BravaTia.CloudBrokerAgent.Application.ConfigRequests.Queries;

public record GetBrokerHubReceiver(int BrokerReceiverId) : IRequest<BrokerHubReceiverDto>;

public class GetBrokerHubReceiverHandler : IRequestHandler<GetBrokerHubReceiver, BrokerHubReceiverDto>
{
    private readonly IPersistorService _persistorService;
    private readonly IMapper _mapper;

    public GetBrokerHubReceiverHandler(IPersistorService persistorService, IMapper mapper)
    {
        _persistorService = persistorService;
        _mapper = mapper;
    }

    /// <summary>
    /// Runs synchronously and wraps the mapped value in a completed Task, and the cancellation
    /// token is not consulted.
    /// </summary>
    public Task<BrokerHubReceiverDto> Handle(GetBrokerHubReceiver request, CancellationToken cancellationToken)
    {
        // The id is passed on as given, with no range or existence check here.
        var userData = _persistorService.GetBrokerHubReceiverById(request.BrokerReceiverId);

        return Task.FromResult(_mapper.Map<BrokerHubReceiverDto>(userData));
    }
}
