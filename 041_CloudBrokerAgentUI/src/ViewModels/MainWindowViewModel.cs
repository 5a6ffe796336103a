/*
 * Holds the main window's state: which child view model is shown, which navigation toggle is
 * checked, and whether the loading and dialog overlays cover the window. Setup registers for
 * loading and dialog messages and raises the loading overlay. InitializeAsync then builds the
 * settings and monitored-services view models, wires add/edit navigation and picks the first view.
 * Overlay visibility follows request counters that messages raise and lower. Both entry points
 * return early once InitializeAsync has fully succeeded.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CloudBrokerAgentUI.Messages;
using CloudBrokerAgentUI.ViewModels.ViewModelsFactories;
using CloudBrokerAgentUI.Core.Services.SaaSIntegrationServices;

namespace CloudBrokerAgentUI.ViewModels;

public partial class MainWindowViewModel: BaseViewModel, IRecipient<LoadingStateMessage>, IRecipient<DialogOverlayMessage>
{
    /// <summary>
    /// Outstanding show requests per overlay; the overlay stays visible while its count is above
    /// zero.
    /// </summary>
    private int _loadingOverlayRequests;
    private int _dialogOverlayRequests;

    [ObservableProperty]
    private BaseViewModel _currentViewModel;

    [ObservableProperty]
    private bool _isDialogOverlayVisible;

    [ObservableProperty]
    private bool _isLoadingOverlayVisible;

    private bool _isInitialized;
    private readonly IAsyncViewModelFactory<MonitoredServicesViewModel> _monitoredServicesViewModelFactory;
    private readonly IAsyncViewModelFactory<SettingsViewModel> _settingsViewModelFactory;
    private readonly IntegrationViewModel _integrationViewModel;
    private readonly IIntegrationService _integrationService;

    private MonitoredServicesViewModel _monitoredServicesViewModel;
    private SettingsViewModel _settingsViewModel;

    [ObservableProperty]
    private bool _isMonitorChecked;
    [ObservableProperty]
    private bool _isSettingChecked;
    [ObservableProperty]
    private bool _isIntegrationChecked;
    [ObservableProperty]
    private bool _isIntegrationVisible;

    public MainWindowViewModel(IAsyncViewModelFactory<MonitoredServicesViewModel> monitoredServicesViewModelFactory, 
        IAsyncViewModelFactory<SettingsViewModel> settingsViewModelFactory, IntegrationViewModel integrationViewModel, 
        IIntegrationService integrationService)
    {
        _monitoredServicesViewModelFactory = monitoredServicesViewModelFactory;
        _settingsViewModelFactory = settingsViewModelFactory;
        _integrationViewModel = integrationViewModel;
        _integrationService = integrationService;
        // The monitor toggle starts checked before any child view model exists.
        IsMonitorChecked = true;
    }
    
    public void Setup()
    { 
        if (_isInitialized)
        {
            return;
        }

        WeakReferenceMessenger.Default.Register<LoadingStateMessage>(this);
        WeakReferenceMessenger.Default.Register<DialogOverlayMessage>(this);

        // The counter is set to 1 to stand for this initial show. A later show message makes it 2,
        // and one hide brings it back to 1, so the overlay stays up.
        IsLoadingOverlayVisible = true;
        _loadingOverlayRequests = 1;
    }

    public async Task InitializeAsync()
    {
        if (_isInitialized)
        {
            return;
        }

        try
        {
            // Create instances
            var settingsTask = _settingsViewModelFactory.CreateAsync();
            // All three operations start before the await so they run concurrently; reading Result
            // afterwards cannot block because WhenAll has completed them.
            var monitoredServicesTask = _monitoredServicesViewModelFactory.CreateAsync();
            var integrationTask = _integrationService.IsDeveloperMode();

            await Task.WhenAll(settingsTask, monitoredServicesTask, integrationTask);

            _settingsViewModel = settingsTask.Result;
            _monitoredServicesViewModel = monitoredServicesTask.Result;
            var isDeveloperMode = integrationTask.Result;

            // Dispatcher.Invoke runs the property changes and wiring on the UI thread, whichever
            // thread the await resumed on.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                SetIntegrationVisibility(isDeveloperMode);
                SetupEventHandlers();
            });
            
            // Second-phase initialization for both view models, also concurrent, runs only after
            // the add/edit callback is wired.
            await Task.WhenAll(_settingsViewModelFactory.InitializeAsync(_settingsViewModel), _monitoredServicesViewModelFactory.InitializeAsync(_monitoredServicesViewModel));

            System.Windows.Application.Current.Dispatcher.Invoke(SetInitialView);
            // Set only after every step succeeds; a failed run leaves it false, so InitializeAsync
            // can be called again.
            _isInitialized = true;
        }
        catch (Exception)
        {
            // On error, ensure we still show something
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                // On failure, settings is shown if it was created, but the toggles switch to
                // settings either way before the exception is rethrown.
                if (_settingsViewModel != null)
                {
                    CurrentViewModel = _settingsViewModel;
                }
                IsMonitorChecked = false;
                IsSettingChecked = true;
            });
            
            throw;
        }
        finally
        {
            // Clears the loading counter outright, so the overlay hides on success or failure even
            // if show messages are still unmatched.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                _loadingOverlayRequests = 0;
                IsLoadingOverlayVisible = false;
            });
        }
    }
    
    private void SetupEventHandlers()
    {
        if (_settingsViewModel == null) return;
        
        // Assigns rather than adds the delegate. Each add/edit view model it receives gets cancel
        // and save handlers that both return to settings, and the settings toggle stays checked
        // while editing.
        _settingsViewModel.ShowAddEditViewRequested = (addEditVm) =>
        {
            addEditVm.CancelRequested += (_, _) =>
            {
                CurrentViewModel = _settingsViewModel;
                IsMonitorChecked = false;
                IsSettingChecked = true;
            };
            addEditVm.SaveRequested += (_, _) =>
            {
                CurrentViewModel = _settingsViewModel;
                IsMonitorChecked = false;
                IsSettingChecked = true;
            };
            
            CurrentViewModel = addEditVm;
            IsMonitorChecked = false;
            IsSettingChecked = true;
        };
    }
    
    private void SetInitialView()
    {
        if (_settingsViewModel == null) return;
        
        // With receivers configured the monitor view opens; otherwise settings opens so receivers
        // can be set up first.
        if (_settingsViewModel.HasConfiguredReceivers)
        {
            CurrentViewModel = _monitoredServicesViewModel;
            IsMonitorChecked = true;
            IsSettingChecked = false;
        }
        else
        {
            CurrentViewModel = _settingsViewModel;
            IsMonitorChecked = false;
            IsSettingChecked = true;
        }
    }

    private void OnDialogOverlayChanged(object sender, bool isVisible)
    {
        if (isVisible)
        {
            _dialogOverlayRequests++;
        }
        else
        {
            // Floors at zero: a hide at count 0 stays 0, so one later show still makes the overlay
            // visible.
            _dialogOverlayRequests = Math.Max(0, _dialogOverlayRequests - 1);
        }

        IsDialogOverlayVisible = _dialogOverlayRequests > 0;
    }

    private void OnLoadingOverlayChanged(object sender, bool isVisible)
    {
        if (isVisible)
        {
            _loadingOverlayRequests++;
        }
        else
        {
            // Same counting as the dialog overlay, e.g. Setup's 1 plus one show is 2, and two
            // hides reach 0 and hide it.
            _loadingOverlayRequests = Math.Max(0, _loadingOverlayRequests - 1);
        }

        IsLoadingOverlayVisible = _loadingOverlayRequests > 0;
    }

    [RelayCommand]
    private void ShowMonitoredServices()
    {
        // These commands do nothing before initialization has created the target, and they leave
        // the toggle flags unchanged.
        if (_monitoredServicesViewModel != null)
        {
            CurrentViewModel = _monitoredServicesViewModel;
        }
    }

    [RelayCommand]
    private void ShowSettings()
    {
        if (_settingsViewModel != null)
        {
            CurrentViewModel = _settingsViewModel;
        }
    }
    
    [RelayCommand]
    private void ShowIntegration()
    {
        // The integration view model is injected, so it can be shown before initialization.
        CurrentViewModel = _integrationViewModel;
    }
    
    public void SetIntegrationVisibility(bool isVisible)
    {
        IsIntegrationVisible = isVisible;
    }

    public void Receive(LoadingStateMessage message)
    {
        // Messages may arrive on any thread; Invoke funnels every counter change onto the UI
        // thread so the increments and decrements are not interleaved.
        System.Windows.Application.Current.Dispatcher.Invoke(() =>
        {
            OnLoadingOverlayChanged(this, message.Value);
        });
    }

    public void Receive(DialogOverlayMessage message)
    {
        System.Windows.Application.Current.Dispatcher.Invoke(() =>
        {
            OnDialogOverlayChanged(this, message.Value);
        });
    }
}
