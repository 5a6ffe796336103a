/*
 * Deletes a receiver by Id along with its buffered messages, and reports the outcome as a text
 * message instead of throwing.
 */
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;

namespace BravaTia.CloudBrokerAgent.Application.ConfigRequests.Commands;

public record DeleteBrokerHubReceiverCommand(int Id) : IRequest<string>;

public class DeleteBrokerHubReceiverHandler(
    IPersistorService persistorService,
    IPersistorBufferService persistorBufferService)
    : IRequestHandler<DeleteBrokerHubReceiverCommand, string>
{
    public Task<string> Handle(DeleteBrokerHubReceiverCommand request, CancellationToken cancellationToken)
    {
        var result = persistorService.DeleteBrokerHubReceiver(request.Id);
        // Runs before the delete result is checked, so buffered messages for the Id are removed
        // even when the receiver delete returns false.
        persistorBufferService.DeleteBufferMessagesByReceiverId(request.Id);
        if (!result)
            return Task.FromResult("Failed to delete BrokerHubReceiver.");
        return Task.FromResult("BrokerHubReceiver deleted successfully.");
    }
}
