/*
 * Creates the monitored-services view model from eight injected services and loads its data.
 * CreateAsync only constructs the model and has no await, so the returned task is already
 * complete. InitializeAsync then starts loading the monitored and the available services together
 * and finishes when both loads do.
 */
using CloudBrokerAgentUI.Core.Interfaces;
using CloudBrokerAgentUI.Core.Services;
using CloudBrokerAgentUI.Interfaces;
using CloudBrokerAgentUI.ViewModels;
using MediatR;
using Microsoft.Extensions.Logging;

namespace CloudBrokerAgentUI.ViewModels.ViewModelsFactories;

public class MonitoredServicesViewModelFactory : IAsyncViewModelFactory<MonitoredServicesViewModel>
{
    private readonly ICredentialService _credentialService;
    private readonly IGenericPluginsService _genericPluginsService;
    private readonly IChromeService _chromeService;
    private readonly IAddCredentialService _addCredentialService;
    private readonly IReceiverService _receiverService;
    private readonly IMediator _mediator;
    private readonly IMessageBoxService _messageBoxService;
    private readonly ICredentialStatusPollingService _credentialStatusPollingService;

    public MonitoredServicesViewModelFactory(
        ICredentialService credentialService,
        IGenericPluginsService genericPluginsService,
        IChromeService chromeService,
        IAddCredentialService addCredentialService,
        IReceiverService receiverService,
        IMediator mediator,
        IMessageBoxService messageBoxService,
        ICredentialStatusPollingService credentialStatusPollingService)
    {
        _credentialService = credentialService;
        _genericPluginsService = genericPluginsService;
        _chromeService = chromeService;
        _addCredentialService = addCredentialService;
        _receiverService = receiverService;
        _mediator = mediator;
        _messageBoxService = messageBoxService;
        _credentialStatusPollingService = credentialStatusPollingService;
    }

    public async Task<MonitoredServicesViewModel> CreateAsync()
    {
        // Arguments follow the constructor's parameter order, and each created model receives the
        // same service instances held by this factory.
        var viewModel = new MonitoredServicesViewModel(
            _credentialService,
            _genericPluginsService,
            _chromeService,
            _addCredentialService,
            _receiverService,
            _mediator,
            _messageBoxService,
            _credentialStatusPollingService);
        return viewModel;
    }

    public async Task InitializeAsync(MonitoredServicesViewModel viewModel)
    {
        // Both loads start before either is awaited. If one fails, the await still waits for the
        // other and then rethrows the first exception.
        await Task.WhenAll(
            viewModel.LoadMonitoredServicesAsync(),
            viewModel.LoadAvailableServicesAsync());
    }
}
