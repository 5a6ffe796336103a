/*
 * Returns buffered messages paired with their sizes through a MediatR query. The handler takes the
 * tuples from GetBufferMessagesInBytes, maps Item1 to the message and Item2 to the size in the
 * service's order, and returns the list in a completed task.
 */
using MediatR;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Domain.Entities;

namespace BravaTia.CloudBrokerAgent.Application.ConfigRequests.Queries;

public record GetBufferDataQueryInBytes : IRequest<List<BufferDataWithBytes>>;

public class GetBufferDataQueryInBytesHandler : IRequestHandler<GetBufferDataQueryInBytes, List<BufferDataWithBytes>>
{
    private readonly IPersistorBufferService _persistorBufferService;

    public GetBufferDataQueryInBytesHandler(IPersistorBufferService persistorBufferService)
    {
        _persistorBufferService = persistorBufferService;
    }

    public Task<List<BufferDataWithBytes>> Handle(GetBufferDataQueryInBytes request, CancellationToken cancellationToken)
    {
        // ToList runs the projection once here, so callers get a fixed list rather than a deferred
        // query.
        var result = _persistorBufferService.GetBufferMessagesInBytes().
            Select(x => new BufferDataWithBytes { BufferMessage = x.Item1, BufferMessageSize = x.Item2 }).ToList();

        return Task.FromResult(result);
    }
}
