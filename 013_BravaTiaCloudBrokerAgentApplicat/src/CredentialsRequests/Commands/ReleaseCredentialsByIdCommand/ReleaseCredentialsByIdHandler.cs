/*
 * Marks one stored credential as released and schedules its recurring plugin scan job. The handler
 * loads the credential and rejects missing or disabled ones. It sets the release flag and the
 * default sample rate for the credential's plugin type, then persists the credential. Only after
 * that does it register the job for the current tenant.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using BravaTia.CloudBrokerAgent.Application.Common.Exceptions;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Jobs;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.SyncCredentialsByIdCommand.Exceptions;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Domain.ValueObjects;
using BravaTia.CloudBrokerAgent.Helpers.Attributes;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.SyncCredentialsByIdCommand;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.ReleaseCredentialsByIdCommand;

public class ReleaseCredentialsByIdHandler(
    IPluginScanDataInquiryJob pluginScanDataInquiryJob,
    IPersistorService persistorService,
    IServiceRequestSettings serviceRequest,
    ILogger<SyncCredentialsByIdHandler> logger) : IRequestHandler<ReleaseCredentialsByIdCommand>
{
    private readonly IPluginScanDataInquiryJob _pluginScanDataInquiryJob = pluginScanDataInquiryJob;
    private readonly IPersistorService _persistorService = persistorService;
    private readonly IServiceRequestSettings _serviceRequest = serviceRequest;
    private readonly ILogger<SyncCredentialsByIdHandler> _logger = logger;

    public async Task Handle(ReleaseCredentialsByIdCommand request, CancellationToken cancellationToken)
    {
        // A missing credential ends the request with NotFoundException before anything is changed.
        Credential? credential = _persistorService.GetCredentialById(request.Id) ?? throw new NotFoundException();

        // Disabled credentials are refused here, so no flag is set and no job is added for them.
        if (!credential.IsEnabled)
            throw new DisabledCredentialException(credential.Id);

        credential.IsRelease = true;
        // The sample rate is replaced with the default from the job details of the credential's
        // plugin type, not kept from the stored options. PluginType is cast to the plugin enum to
        // do that lookup.
        credential.SampleRateOptions = new SampleRateOptions
        {
            SampleRate = PluginOptionAttribute.GetJobDetails((Plugins.BaseModels.Enums.PluginType)credential.PluginType).SampleRateOptions.SampleRate
        };

        // The credential is saved before the job is added. If AddJobAsync fails, the stored
        // credential still reads as released.
        _persistorService.UpdateCredentialById(credential.Id, credential);

        // The job receives the same SampleRateOptions object that was just persisted, so both use
        // one rate.
        await _pluginScanDataInquiryJob.AddJobAsync(credential.Id, credential.SampleRateOptions, _serviceRequest.TenantId, cancellationToken);

        _logger.LogDebug("Add jobs for credential '{CredentialId}' successfully.", credential.Id);
    }
}
