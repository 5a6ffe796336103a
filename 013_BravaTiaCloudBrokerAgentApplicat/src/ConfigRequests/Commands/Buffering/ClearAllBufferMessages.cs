/*
 * Empties the whole receiver buffer when a ClearAllBufferMessages request is sent through MediatR;
 * the handler calls the buffer service once and returns a fixed confirmation string.
 */
using MediatR;
using BravaTia.CloudBrokerAgent.Application.Common.Services.InternalServices;

namespace BravaTia.CloudBrokerAgent.Application.ConfigRequests.Commands.Buffering;

public record ClearAllBufferMessages : IRequest<string>;

public class ClearAllBufferMessagesHandler : IRequestHandler<ClearAllBufferMessages, string>
{
    private IReceiverBufferService _receiverBufferService;

    public ClearAllBufferMessagesHandler(IReceiverBufferService receiverBufferService)
    {
        _receiverBufferService = receiverBufferService;
    }

    public Task<string> Handle(ClearAllBufferMessages request,
        CancellationToken cancellationToken)
    {
        // No result is read from ClearAll, so the same confirmation comes back whether or not
        // anything was buffered.
        _receiverBufferService.ClearAll();
        return Task.FromResult("All buffer messages cleared!");
    }
}
