/*
 * Creates a SettingsViewModel from the receiver service, the message box service and a logger,
 * then initializes it as a separate step.
 */
using CloudBrokerAgentUI.Core.Interfaces;
using CloudBrokerAgentUI.Core.Services;
using CloudBrokerAgentUI.Interfaces;
using CloudBrokerAgentUI.Services;
using CloudBrokerAgentUI.ViewModels;
using CloudBrokerAgentUI.ViewModels.Dialogs;
using MediatR;
using Microsoft.Extensions.Logging;

namespace CloudBrokerAgentUI.ViewModels.ViewModelsFactories;

public class SettingsViewModelFactory : IAsyncViewModelFactory<SettingsViewModel>
{
    private readonly IReceiverService _receiverService;
    private readonly IMessageBoxService _messageBoxService;
    /// <summary>
    /// Typed for SettingsViewModel rather than for the factory, so it can be passed straight to the
    /// view model's constructor.
    /// </summary>
    private readonly ILogger<SettingsViewModel> _logger;

    public SettingsViewModelFactory(
        IReceiverService receiverService,
        IMessageBoxService messageBoxService,
        ILogger<SettingsViewModel> logger)
    {
        _receiverService = receiverService;
        _messageBoxService = messageBoxService;
        _logger = logger;
    }

    public async Task<SettingsViewModel> CreateAsync()
    {
        var viewModel = new SettingsViewModel(
            _receiverService,
            _messageBoxService,
            _logger);
        return viewModel;
    }

    public async Task InitializeAsync(SettingsViewModel viewModel)
    {
        // Reads the debug flag and loads the receivers. Calling it twice on one model only logs a
        // warning, and a failure reading the flag is rethrown.
        await viewModel.InitializeAsync();
    }
}
