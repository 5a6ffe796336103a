/*
 * Builds the main window's view model in two steps. CreateAsync constructs it with the child
 * view-model factories and integration dependencies and calls Setup. InitializeAsync then runs the
 * model's own asynchronous initialization. Callers need both steps, in that order.
 */
using CloudBrokerAgentUI.Core.Interfaces;
using CloudBrokerAgentUI.Core.Models;
using CloudBrokerAgentUI.Core.Services;
using CloudBrokerAgentUI.Core.Services.SaaSIntegrationServices;
using CloudBrokerAgentUI.Interfaces;
using CloudBrokerAgentUI.Services;
using CloudBrokerAgentUI.ViewModels;
using CloudBrokerAgentUI.ViewModels.Dialogs;
using MediatR;
using Microsoft.Extensions.Logging;

namespace CloudBrokerAgentUI.ViewModels.ViewModelsFactories;

public class MainWindowViewModelFactory : IAsyncViewModelFactory<MainWindowViewModel>
{
    IAsyncViewModelFactory<MonitoredServicesViewModel> _monitoredServicesViewModelFactory;
    IAsyncViewModelFactory<SettingsViewModel> _settingsViewModelFactory;
    /// <summary>
    /// A single instance injected at construction and handed to every view model this factory
    /// creates.
    /// </summary>
    IntegrationViewModel _integrationViewModel;
    IIntegrationService _integrationService;
    public MainWindowViewModelFactory(
        IAsyncViewModelFactory<MonitoredServicesViewModel> monitoredServicesViewModelFactory,
        IAsyncViewModelFactory<SettingsViewModel> settingsViewModelFactory,
        IntegrationViewModel integrationViewModel,
        IIntegrationService integrationService)
    {
        _monitoredServicesViewModelFactory = monitoredServicesViewModelFactory;
        _settingsViewModelFactory = settingsViewModelFactory;
        _integrationViewModel = integrationViewModel;
        _integrationService = integrationService;
    }

    /// <summary>
    /// Contains no await, so the returned task is already complete, and Setup has run before the
    /// caller receives the model.
    /// </summary>
    public async Task<MainWindowViewModel> CreateAsync()
    {
        var viewModel = new MainWindowViewModel(
            _monitoredServicesViewModelFactory,
            _settingsViewModelFactory,
            _integrationViewModel,
            _integrationService);
        viewModel.Setup();
        return viewModel;
    }

    public async Task InitializeAsync(MainWindowViewModel viewModel)
    {
        // Passes on any exception the model's InitializeAsync throws.
        await viewModel.InitializeAsync();
    }
}
