/*
 * Stamps a credential's LastSuccessfulRequestTime with the current UTC time and saves it. Every
 * failure inside the try block is rethrown as UpdateFailedException, including a missing
 * credential. The new exception carries only the original message, so callers never see
 * NotFoundException from this handler.
 */
namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.UpdateCredentialRequestTimeCommand;

using Common.Exceptions;
using Common.Interfaces.Repositories;
using Domain.Entities;
using MediatR;
using Microsoft.Extensions.Logging;

public class UpdateCredentialRequestTimeHandler(IPersistorService persistorService) : IRequestHandler<UpdateCredentialRequestTimeCommand>
{
    private readonly IPersistorService _persistorService = persistorService;

    public Task Handle(UpdateCredentialRequestTimeCommand request, CancellationToken cancellationToken)
    {
        try
        {
            Credential? credential = _persistorService.GetCredentialById(request.Id)
                ?? throw new NotFoundException($"Update Failed for {request.Id} not found");
            
            credential.LastSuccessfulRequestTime = DateTime.UtcNow;
            _persistorService.UpdateCredentialById(request.Id,credential);
        }
        catch (Exception e)
        {
            throw new UpdateFailedException($"Update Failed for {request.Id} for reason {e.Message}");
        }

        // The work runs synchronously, so an already completed task is returned.
        return Task.CompletedTask;
    }
}
