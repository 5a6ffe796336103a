/*
 * Builds the agent's current configuration through a MediatR request and pushes it to every stored
 * broker hub receiver at once. Each send runs in its own task with its own error handling, so a
 * failing receiver is logged and neither stops nor fails the others.
 */
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Workers;
using BravaTia.CloudBrokerAgent.Application.Common.Models.Settings.BrokerHubConnector;
using BravaTia.CloudBrokerAgent.Application.Common.Services.InternalServices;
using BravaTia.CloudBrokerAgent.Application.ConfigRequests.Queries;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Settings;

namespace BravaTia.CloudBrokerAgent.Application.Workers;

/// <summary>
/// ServiceProvider, used below to open a scope, comes from the BaseCredentialsExtensions base
/// class, which receives the provider, mapper and plugin settings from this constructor.
/// </summary>
public class AssetManagementEventsWorker : BaseCredentialsExtensions, IAssetManagementEventsWorker
{
    private ILogger<AssetManagementEventsWorker> _logger;
    private readonly IServiceRequestSettings _serviceRequest;
    private readonly IBrokerHubConnectorService _brokerHubConnectorService;
    private readonly IPersistorService _persistorService;
    private readonly BrokerHubConnectorSettings _brokerHubConnectorSettings;
    private readonly PluginsSettings _pluginsSettings;

    public AssetManagementEventsWorker(
        ILogger<AssetManagementEventsWorker> logger,
        IServiceProvider serviceProvider,
        IMapper mapper,
        IOptions<PluginsSettings> pluginsSettings,
        IServiceRequestSettings serviceRequest,
        IPersistorService persistorService,
        IOptions<BrokerHubConnectorSettings> connectorConfig,
        IBrokerHubConnectorService brokerHubConnectorService) : base(serviceProvider, mapper, pluginsSettings)
    {
        _logger = logger;
        _serviceRequest = serviceRequest;
        _brokerHubConnectorService = brokerHubConnectorService;
        _persistorService = persistorService;
        _brokerHubConnectorSettings = connectorConfig.Value;
        _pluginsSettings = pluginsSettings.Value;
    }

    /// <summary>
    /// A new scope per call gives the mediator and its handlers their own scoped instances,
    /// disposed when the method returns.
    /// </summary>
    public async Task PublishAssetEventAsync(CancellationToken cancellationToken)
    {
        using IServiceScope? scope = this.ServiceProvider.CreateScope();

        // Get plugins information via request
        var configResult = await scope.ServiceProvider
            .GetRequiredService<MediatR.IMediator>()
            .Send(new GetCloudBrokerAgentConfigurationRequest(), cancellationToken);

        // The async lambda starts each send as soon as it is selected, and ToList forces that for
        // all receivers before anything is awaited, so sends run concurrently rather than in
        // receiver order.
        var tasks = _persistorService.GetBrokerHubReceivers()
                                     .Select(async brokerhubReceiver =>
                                     {
                                         try
                                         {
                                             // The same configuration result and the Puppeteer
                                             // compression flag are sent to every receiver.
                                             await _brokerHubConnectorService.SendConfigurationRequestAsync(
                                                 brokerhubReceiver.Id,
                                                 configResult,
                                                 _pluginsSettings.PuppeteerOptions.Compress,
                                                  cancellationToken);
                                             _logger.LogInformation(
                                                 "Successfully sent configuration to broker hub receiver with ID: {ReceiverId}",
                                                 brokerhubReceiver.Id);
                                         }
                                         catch (Exception ex)
                                         {
                                             // Any exception, cancellation included, ends here for
                                             // this receiver only and is not rethrown.
                                             _logger.LogError(
                                                 ex,
                                                 "Failed to send configuration to broker hub receiver with ID: {ReceiverId}.",
                                                 brokerhubReceiver.Id);
                                         }
                                     })
                                     .ToList();

        // Because every task catches its own errors, this await does not throw for a failed send;
        // with no receivers it completes immediately.
        await Task.WhenAll(tasks);
    }
}
