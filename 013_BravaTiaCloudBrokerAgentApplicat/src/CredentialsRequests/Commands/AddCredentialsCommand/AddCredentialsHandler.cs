/*
 * Adds the single credential allowed per plugin type and starts the work that follows it. The
 * request is mapped to a Credential, given UTC timestamps and fixed options, checked against
 * existing credentials of the same plugin type, and persisted under the configured tenant.
 * Depending on IsEnabled it then either schedules the scan data inquiry job or records a disabled
 * sync status, and in both cases it publishes an asset event. Any failure surfaces as a
 * PluginException.
 */
using AutoMapper;
using MediatR;
using Microsoft.Extensions.Options;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Jobs;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Workers;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Helpers.Attributes;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Exceptions;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Settings;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.AddCredentialsCommand;

public class AddCredentialsHandler : BaseCredentialsExtensions, IRequestHandler<AddCredentialsCommand>
{
    private readonly IPersistorService _persistorService;
    private readonly IAssetManagementEventsWorker _assetManagementEventsWorker;
    private readonly IPluginScanDataInquiryJob _pluginScanDataInquiry;
    private readonly IServiceRequestSettings _serviceRequest;
    private readonly IPluginSyncStatusWorker _pluginSyncStatusWorker;

    public AddCredentialsHandler(IServiceProvider serviceProvider,
        IMapper mapper,
        IOptions<PluginsSettings> pluginsSettings,
        IPersistorService persistorService,
        IPluginScanDataInquiryJob pluginScanDataInquiry,
        IServiceRequestSettings serviceRequestSettings,
        IAssetManagementEventsWorker assetManagementEventsWorker,
        IPluginSyncStatusWorker pluginSyncStatusWorker)
        : base(serviceProvider, mapper, pluginsSettings)
    {
        _persistorService = persistorService;
        _assetManagementEventsWorker = assetManagementEventsWorker;
        _pluginScanDataInquiry = pluginScanDataInquiry;
        _serviceRequest = serviceRequestSettings;
        _pluginSyncStatusWorker = pluginSyncStatusWorker;
    }

    public async Task Handle(AddCredentialsCommand request, CancellationToken cancellationToken)
    {
        try
        {
            var model = Mapper.Map<Credential>(request);
            model.CreatedOn = DateTime.UtcNow;
            model.UpdatedOn = DateTime.UtcNow;
            // using static readonly credential library so no need to have user input for credentials
            model.Credentials = "<STATIC_CREDENTIALS_PLACEHOLDER>";
            
            // Counts the credentials already stored for this plugin type; this check runs after
            // mapping but before anything is persisted.
            var getCredentialsByPluginCount = _persistorService.GetCredentialsByPlugin(request.PluginType).Count;
            // Throws when any credential already exists, so a count of 1 rejects the add and only
            // a count of 0 lets it proceed.
            validateServiceId(getCredentialsByPluginCount);
            model.SampleRateOptions = request.SampleRateOptions;
            model.IsRelease = true;
            // Enable LAC when the plugin supports it
            model.LACEnabled = PluginOptionAttribute.IsLACAvailable(request.PluginType);
            // Enable LocalStorage when the plugin allows it
            model.LocalStorageEnabled = PluginOptionAttribute.IsLocalStorageAllowed(request.PluginType);
            _persistorService.AddCredential(model, _serviceRequest.TenantId);

            if (request.IsEnabled)
            {
                // The job is keyed by model.Id, read after AddCredential, and uses the sample rate
                // and tenant set above.
                await _pluginScanDataInquiry.AddJobAsync(model.Id, model.SampleRateOptions, _serviceRequest.TenantId, cancellationToken);
            }
            else
            {
                await _pluginSyncStatusWorker.SetDisabledStatusAsync(model.Id, null, cancellationToken);
            }

            // Runs for both enabled and disabled credentials, after the job or status step has
            // finished.
            await _assetManagementEventsWorker.PublishAssetEventAsync(cancellationToken);
        }
        catch (Exception ex)
        {
            // Every exception, including the PluginException from validateServiceId, is rethrown
            // as a new PluginException that carries only the message, without the original as its
            // inner exception.
            throw new PluginException(ex.Message);
        }
    }

    private static void validateServiceId(int count)
    {
        if (count > 0)
        {
            throw new PluginException("Only One Plug In type Applicable");
        }
    }
}
