/*
 * Removes the buffered messages of one receiver on request and turns the buffer service's boolean
 * result into a readable status text for the caller.
 */
using MediatR;
using BravaTia.CloudBrokerAgent.Application.Common.Services.InternalServices;

namespace BravaTia.CloudBrokerAgent.Application.ConfigRequests.Commands.Buffering;

public record ClearBufferMessagesByReceiverIdCommand(int ReceiverId) : IRequest<string>;

public class ClearBufferMessagesByReceiverIdCommandHandler : IRequestHandler<ClearBufferMessagesByReceiverIdCommand, string>
{
    private IReceiverBufferService _receiverBufferService;
    
    public ClearBufferMessagesByReceiverIdCommandHandler(IReceiverBufferService receiverBufferService)
    {
        _receiverBufferService = receiverBufferService;
    }

    public Task<string> Handle(ClearBufferMessagesByReceiverIdCommand request, CancellationToken cancellationToken)
    {
        var result = _receiverBufferService.ClearByReceiverId(request.ReceiverId);
        // A false result from ClearByReceiverId covers both an unknown receiver and an empty
        // buffer, so the returned text cannot tell the two apart.
        return Task.FromResult(result ? "Successfully cleared buffer messages." : "No action taken for receiver. Either the receiver does not exist or there are no messages to clear.");
    }
}
