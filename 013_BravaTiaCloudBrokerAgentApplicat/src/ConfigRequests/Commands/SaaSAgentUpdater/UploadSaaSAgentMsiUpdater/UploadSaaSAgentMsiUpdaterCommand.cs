using System.Threading;
using System.Threading.Tasks;
using FluentValidation;
using MediatR;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using BravaTia.CloudBrokerAgent.Application.Common.Exceptions;
using BravaTia.CloudBrokerAgent.Application.Common.Services.InternalServices;

namespace BravaTia.CloudBrokerAgent.Application.ConfigRequests.Commands.SaaSAgentUpdater.UploadSaaSAgentMsiUpdater;

public record UploadSaaSAgentMsiUpdaterCommand(int ReceiverId) : IRequest;

public class UploadSaaSAgentMsiUpdaterCommandHandler : IRequestHandler<UploadSaaSAgentMsiUpdaterCommand>
{
    private readonly IBrokerHubConnectorService _brokerHubConnectorService;
    private readonly IMediator _mediator;
    private readonly IValidator<UploadCloudBrokerInstallerCommand> _validator;

    public UploadSaaSAgentMsiUpdaterCommandHandler(
        IBrokerHubConnectorService brokerHubConnectorService,
        IMediator mediator,
        IValidator<UploadCloudBrokerInstallerCommand> validator)
    {
        _brokerHubConnectorService = brokerHubConnectorService;
        _mediator = mediator;
        _validator = validator;
    }

    /// <summary>
    /// Downloads the new updater file for the receiver and validates it, then clears the existing
    /// updater file and hands the new one to the update handler.
    /// </summary>
    public async Task Handle(UploadSaaSAgentMsiUpdaterCommand request, CancellationToken cancellationToken)
    {
        var file = await _brokerHubConnectorService.UploadNewMsiInstallerVersion(request.ReceiverId, cancellationToken);
        
        // Validate the uploaded file
        var validationResult = await _validator.ValidateAsync(new UploadCloudBrokerInstallerCommand(file), cancellationToken);
        if (!validationResult.IsValid)
        {
            // Validation is called by hand here, so failures are raised explicitly rather than by
            // any pipeline.
            throw new FluentValidation.ValidationException(validationResult.Errors);
        }
        
        // The old file is deleted only once a valid new one is in hand, so a failed download or
        // validation leaves it in place.
        await _mediator.Send(new DeleteSaaSAgentMsiUpdaterFileCommand(), cancellationToken);
        // Update the SaaS Agent MSI updater file
        await _mediator.Send(new UpdateSaaSAgentMsiUpdaterFileCommand(file, cancellationToken), cancellationToken);
    }
}
