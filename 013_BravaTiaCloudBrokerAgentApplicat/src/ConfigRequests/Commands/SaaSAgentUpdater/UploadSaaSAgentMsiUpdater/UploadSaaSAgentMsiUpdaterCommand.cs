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
    /// Clears the existing updater file, downloads the new one for the receiver, validates it, then
    /// hands it to the update handler.
    /// </summary>
    public async Task Handle(UploadSaaSAgentMsiUpdaterCommand request, CancellationToken cancellationToken)
    {
        // The delete runs first, so if the download or validation fails afterwards the old file is
        // already gone.
        await _mediator.Send(new DeleteSaaSAgentMsiUpdaterFileCommand(), cancellationToken);
        var file = await _brokerHubConnectorService.UploadNewMsiInstallerVersion(request.ReceiverId, cancellationToken);
        
        // Validate the uploaded file
        var validationResult = await _validator.ValidateAsync(new UploadCloudBrokerInstallerCommand(file), cancellationToken);
        if (!validationResult.IsValid)
        {
            // Validation is called by hand here, so failures are raised explicitly rather than by
            // any pipeline.
            throw new FluentValidation.ValidationException(validationResult.Errors);
        }
        
        // Update the SaaS Agent MSI updater file
        await _mediator.Send(new UpdateSaaSAgentMsiUpdaterFileCommand(file, cancellationToken), cancellationToken);
    }
}
