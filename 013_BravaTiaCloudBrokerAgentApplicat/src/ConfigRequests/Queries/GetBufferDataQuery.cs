/*
 * Exposes the buffered messages through a MediatR query. The handler calls
 * IPersistorBufferService.GetBufferMessages synchronously and wraps the list in an already
 * completed task, so awaiting it does no asynchronous work.
 */
using MediatR;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Domain.Entities;

namespace BravaTia.CloudBrokerAgent.Application.ConfigRequests.Queries;

public record GetBufferDataQuery : IRequest<List<BufferMessage>>;

public class GetBufferDataQueryHandler : IRequestHandler<GetBufferDataQuery, List<BufferMessage>>
{
    private readonly IPersistorBufferService _persistorBufferService;

    public GetBufferDataQueryHandler(IPersistorBufferService persistorBufferService)
    {
        _persistorBufferService = persistorBufferService;
    }

    public Task<List<BufferMessage>> Handle(GetBufferDataQuery request, CancellationToken cancellationToken)
    {
        return Task.FromResult(_persistorBufferService.GetBufferMessages());
    }
}
