/*
 * Pauses one credential. It loads the credential by id and rejects a missing or disabled one. It
 * then clears the IsRelease flag, deletes the plugin scan-data jobs for that credential under the
 * current tenant id, and saves the credential. The order matters: the job deletion runs before the
 * save.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using BravaTia.CloudBrokerAgent.Application.Common.Exceptions;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Jobs;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.SyncCredentialsByIdCommand;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.SyncCredentialsByIdCommand.Exceptions;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.PauseCredentialsByIdCommand;

public record PauseCredentialsByIdCommand(int Id) : IRequest;

        public class PauseCredentialsByIdHandler(
            IPluginScanDataInquiryJob pluginScanDataInquiryJob, 
            IPersistorService persistorService, 
            IServiceRequestSettings serviceRequest, 
            ILogger<SyncCredentialsByIdHandler> logger)
            : IRequestHandler<PauseCredentialsByIdCommand>
        {
            private readonly IPluginScanDataInquiryJob _pluginScanDataInquiryJob = pluginScanDataInquiryJob;
            private readonly IPersistorService _persistorService = persistorService;
            private readonly IServiceRequestSettings _serviceRequest = serviceRequest;
            private readonly ILogger<SyncCredentialsByIdHandler> _logger = logger;

            public async Task Handle(PauseCredentialsByIdCommand request, CancellationToken cancellationToken)
            {
                // A null lookup becomes NotFoundException, so the steps below always have a
                // credential.
                var credential = _persistorService.GetCredentialById(request.Id) ?? throw new NotFoundException();
                
                // A disabled credential is refused with its id before anything changes, so no jobs
                // or stored data are touched for it.
                if (!credential.IsEnabled)
                {
                    throw new DisabledCredentialException(credential.Id);
                }
                
                credential.IsRelease = false;
                
                // If deleting the jobs throws, the UpdateCredentialById call below is never
                // reached, and the cleared IsRelease flag exists only on this in-memory object.
                await _pluginScanDataInquiryJob.DeleteJobAsync(credential.Id, _serviceRequest.TenantId);
                
                _persistorService.UpdateCredentialById(credential.Id, credential);
                _logger.LogDebug("Delete jobs for credential '{CredentialId}' successfully.", credential.Id);
            }
        }
