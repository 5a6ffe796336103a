/*
 * Handles a MediatR command that records a credential's sync status: the handler wraps the status
 * and optional message in a ScanStatus and hands it, with the credential id, to the persistor
 * service.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Domain.Enums;
using BravaTia.CloudBrokerAgent.Domain.ValueObjects;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.UpdateCredentialStatusCommand;

public record UpdateCredentialStatusCommand(int Id, SyncStatus SyncStatus, string? Message = null) : IRequest;

public class UpdateCredentialStatusHandler : IRequestHandler<UpdateCredentialStatusCommand>
{
    private readonly IPersistorService _persistorService;

    public UpdateCredentialStatusHandler(IPersistorService persistorService)
    {
        _persistorService = persistorService;
    }

    public Task Handle(UpdateCredentialStatusCommand request, CancellationToken cancellationToken)
    {
        // Message stays null when the sender omits it, because the command parameter defaults to
        // null.
        var scanStatus = new ScanStatus { Message = request.Message, Status = request.SyncStatus };

        _persistorService.UpdateCredentialStatus(request.Id, scanStatus);
        
        return Task.CompletedTask;
    }
}
