/*
 * Triggers an immediate run of a credential's existing scan job for the current tenant. Handle
 * loads the credential and fails with NotFoundException if it is missing. ValidatedRequirements
 * then enforces that the credential is enabled and that the sync is not throttled, and only then
 * is the job triggered.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.SyncCredentialsByIdCommand.Exceptions;
using BravaTia.CloudBrokerAgent.Application.Common.Exceptions;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Jobs;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Domain.Entities;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.SyncCredentialsByIdCommand;

public class SyncCredentialsByIdHandler(
    IPluginScanDataInquiryJob pluginScanDataInquiryJob,
    IPersistorService persistorService,
    IServiceRequestSettings serviceRequest,
    ILogger<SyncCredentialsByIdHandler> logger) : IRequestHandler<SyncCredentialsByIdCommand>
{
    private readonly IPluginScanDataInquiryJob _pluginScanDataInquiryJob = pluginScanDataInquiryJob;
    private readonly IPersistorService _persistorService = persistorService;
    private readonly IServiceRequestSettings _serviceRequest = serviceRequest;
    private readonly ILogger<SyncCredentialsByIdHandler> _logger = logger;

    public async Task Handle(SyncCredentialsByIdCommand request, CancellationToken cancellationToken)
    {
        Credential? credential = _persistorService.GetCredentialById(request.Id) ?? throw new NotFoundException();

        ValidatedRequirements(credential);

        await _pluginScanDataInquiryJob.TriggerJobAsync(credential.Id, _serviceRequest.TenantId, cancellationToken);

        _logger.LogDebug("Trigger jobs for credential '{CredentialId}' successfully.", credential.Id);
    }

    /// <summary>
    /// Throws rather than returning a result, so Handle continues only when every check passes.
    /// </summary>
    private void ValidatedRequirements(Credential credential)
    {
        if (!credential.IsEnabled)
            throw new DisabledCredentialException(credential.Id);

        var constantSyncTime = TimeSpan.FromMinutes(1);

        var now = DateTime.UtcNow;
        // Example: if LastUpdate is 30 seconds before now, this is 00:00:30, which is below one
        // minute, so the request is throttled. A LastUpdate in the future gives a negative span,
        // which also throttles.
        var lastUpdateToScanStatus = now - credential.ScanStatus.LastUpdate;

        var jobInfo = _pluginScanDataInquiryJob.GetJobInfo(credential.Id, _serviceRequest.TenantId);
        // When there is no job info or no LastSync value, this is null. The lifted comparison null
        // < TimeSpan is false, so only the scan-status age decides.
        var lastSynchronization = jobInfo?.LastSync is { } lastSynced ? now - lastSynced : (TimeSpan?)null;

        // Either source being under a minute old is enough to reject the request.
        if (lastUpdateToScanStatus < constantSyncTime || lastSynchronization < constantSyncTime)
            throw new SynchronizationTimeException();
    }
}
