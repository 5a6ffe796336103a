/*
 * Lists the monitored services built from stored credential records, and the plugins that can be
 * added as new services. Both full lists are kept privately and shown filtered: while HasReceivers
 * is false, only entries with LocalStorageAvailable appear. Adding a service runs from the dialog
 * or dropdown through a Chrome port check via MediatR, a Chrome launch and a user confirmation,
 * then stores the credential and reloads the list by credential id. The instance subscribes to
 * receiver-configuration and refresh messages, and broadcasts loading and overlay states through
 * WeakReferenceMessenger.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

using CloudBrokerAgentUI.Core.Interfaces;
using CloudBrokerAgentUI.CQRS.Chrome;
using CloudBrokerAgentUI.Interfaces;
using CloudBrokerAgentUI.Messages;
using CloudBrokerAgentUI.Views;
using MediatR;
using BravaTia.CloudBrokerAgent.Domain.ValueObjects;
using CloudBrokerAgentUI.Core.Models;

namespace CloudBrokerAgentUI.ViewModels
{
    public partial class MonitoredServicesViewModel : BaseViewModel,
        IRecipient<ReceiversConfigurationChangedMessage>, IRecipient<RefreshServicesMessage>
    {
        /// <summary>
        /// Injected services; the instance keeps them for its lifetime and never replaces them.
        /// </summary>
        private readonly ICredentialService _credentialService;
        private readonly IGenericPluginsService _genericPluginsService;
        private readonly IChromeService _chromeService;
        private readonly IAddCredentialService _addCredentialService;
        private readonly IReceiverService _receiverService;
        private readonly IMediator _mediator;
        private readonly IMessageBoxService _messageBoxService;
        private readonly CloudBrokerAgentUI.Core.Interfaces.ICredentialStatusPollingService _credentialStatusPollingService;

        #region Monitored Services Tab Properties
        [ObservableProperty]
        private ObservableCollection<ServiceViewModel> _monitoredServices = new ObservableCollection<ServiceViewModel>();

        [ObservableProperty]
        private ObservableCollection<PluginDetailedDto> _availableServices = new ObservableCollection<PluginDetailedDto>();

        [ObservableProperty]
        private ObservableCollection<PluginDetailedDto> _filteredAvailableServices = new ObservableCollection<PluginDetailedDto>();

        [ObservableProperty]
        private ServiceViewModel _selectedService;

        /// <summary>
        /// Holds the name of a Visibility value ("Visible" or "Hidden") as a string, not the enum
        /// itself.
        /// </summary>
        [ObservableProperty]
        private string _isVisible = Visibility.Hidden.ToString();

        [ObservableProperty]
        private bool _hasReceivers;

        /// <summary>
        /// True only when no monitored service is shown; it is set wherever the visible list is
        /// rebuilt or the selection is restored.
        /// </summary>
        [ObservableProperty]
        private bool _isService;

        [ObservableProperty]
        string _searchText = string.Empty;

        /// <summary>
        /// Starts true so that CanAddService is true before any plugins have been loaded.
        /// </summary>
        [ObservableProperty]
        private bool _hasAvailableServices = true;

        [ObservableProperty]
        private bool _isDropdownOpen;

        [ObservableProperty]
        private bool _canAddService = true;

        /// <summary>
        /// The last non-null selection, which EnsureValidSelection uses to put the selection back
        /// after it is lost.
        /// </summary>
        private ServiceViewModel _lastSelectedService;

        /// <summary>
        /// The unfiltered monitored services. This list owns the ServiceViewModel instances, and
        /// they are disposed when the list is rebuilt.
        /// </summary>
        private List<ServiceViewModel> _allMonitoredServices = new();
        /// <summary>
        /// The unfiltered plugin list from the last successful fetch; a failed fetch leaves it as
        /// it was.
        /// </summary>
        private List<PluginDetailedDto> _allAvailableServices = new();
        #endregion

        public MonitoredServicesViewModel(
            ICredentialService credentialService,
            IGenericPluginsService genericPluginsService,
            IChromeService chromeService,
            IAddCredentialService addCredentialService,
            IReceiverService receiverService,
            IMediator mediator,
            IMessageBoxService messageBoxService,
            CloudBrokerAgentUI.Core.Interfaces.ICredentialStatusPollingService credentialStatusPollingService)
        {
            _credentialService = credentialService;
            _genericPluginsService = genericPluginsService;
            _chromeService = chromeService;
            _addCredentialService = addCredentialService;
            _receiverService = receiverService;
            _mediator = mediator;
            _messageBoxService = messageBoxService;
            _credentialStatusPollingService = credentialStatusPollingService;

            // The messenger holds weak references, so these registrations do not keep the view
            // model alive; messages arrive in the two Receive methods.
            WeakReferenceMessenger.Default.Register<ReceiversConfigurationChangedMessage>(this);
            WeakReferenceMessenger.Default.Register<RefreshServicesMessage>(this);

            // HasReceivers is false and HasAvailableServices is true at this point, so this starts
            // as true.
            CanAddService = HasReceivers || HasAvailableServices;
        }

        #region Commands
        [RelayCommand]
        public async Task RefreshListAsync(){
            // Both loads run at once. CanAddService is recomputed only after both finish, because
            // ApplyAvailableServicesFilter updates HasAvailableServices during the load.
            await Task.WhenAll(LoadMonitoredServicesAsync(), LoadAvailableServicesAsync());
            CanAddService = HasReceivers || HasAvailableServices;
        }
        #endregion

        /// <summary>
        /// Derived from CanAddService; OnCanAddServiceChanged raises its change notification.
        /// </summary>
        public bool CannotAddService => !CanAddService;

        public string AddServiceTooltip
        {
            get
            {
                // Chooses the text from CanAddService; OnCanAddServiceChanged and
                // OnHasReceiversChanged both raise its change notification.
                if (!CanAddService)
                    return "No services available. Please add a receiver or use services that support local storage.";
                else
                    return "Add a new monitored service.";
            }
        }

        #region Property Change Handlers
        /// <summary>
        /// A non-null value is remembered as the last selection. A null value triggers
        /// EnsureValidSelection, which puts a selection back on a later dispatcher turn.
        /// </summary>
        partial void OnSelectedServiceChanged(ServiceViewModel value)
        {
            if (value != null)
            {
                _lastSelectedService = value;
                return;
            }
            EnsureValidSelection();
        }

        partial void OnHasReceiversChanged(bool value)
        {
            OnPropertyChanged(nameof(CanAddService));
            OnPropertyChanged(nameof(AddServiceTooltip));
            // The lists are re-filtered before CanAddService is recomputed, so
            // HasAvailableServices already reflects the new receiver state when it is read.
            ApplyMonitoredServicesFilter();
            ApplyAvailableServicesFilter();
            CanAddService = HasReceivers || HasAvailableServices;
        }

        partial void OnSearchTextChanged(string value)
        {
            // Case-insensitive substring match on PluginName over the currently available plugins;
            // for example, "drive" matches "OneDrive".
            FilteredAvailableServices = new ObservableCollection<PluginDetailedDto>(
                AvailableServices.Where(item => item.PluginName.ToLower().Contains(value.ToLower())));
        }

        partial void OnCanAddServiceChanged(bool value)
        {
            OnPropertyChanged(nameof(CannotAddService));
            OnPropertyChanged(nameof(AddServiceTooltip));
        }
        #endregion

        #region Public Methods
        public async Task LoadMonitoredServicesAsync()
        {
            ShowLoading();

            try
            {
                // The records and the storage path are fetched in parallel.
                // GetLocalStoragePathAsync returns an empty string on failure, so only the record
                // fetch can fault this step.
                var dataTask = _credentialService.GetAllRecords();
                var localstorageTask = GetLocalStoragePathAsync();
                await Task.WhenAll(dataTask, localstorageTask);

                // Both tasks have already completed here, so these awaits only unwrap their
                // results.
                var data = await dataTask;
                var localStoragePath = await localstorageTask;

                // Dispose old services to prevent memory leaks
                foreach (var service in _allMonitoredServices)
                {
                    // The old view models are disposed before the list is cleared, because the
                    // rebuilt list replaces every instance.
                    service.Dispose();
                }
                MonitoredServices.Clear();
                _allMonitoredServices.Clear();

                foreach (var plugin in data.PluginsRecords)
                {
                    var serviceViewModel = new ServiceViewModel(plugin, localStoragePath);
                    _allMonitoredServices.Add(serviceViewModel);
                }

                // Fills the visible list from the new master list and selects its first entry.
                ApplyMonitoredServicesFilter();
            }
            catch (Exception ex)
            {
                // Errors only go to the console. If the failure happens after the clearing step,
                // both lists stay empty.
                Console.WriteLine($"Error loading monitored services: {ex.Message}");
            }
            finally
            {
                // Runs on every path, so the loading state is always cleared.
                HideLoading();
            }
        }

        /// <summary>
        /// With receivers, every service is shown; without them, only local-storage-capable ones
        /// are. For example, three services of which one supports local storage give one visible
        /// entry when there are no receivers.
        /// </summary>
        private void ApplyMonitoredServicesFilter(){
            // Clear existing items
            MonitoredServices.Clear();

            // Determine if we should filter by LocalStorageAvailable
            var servicesToDisplay = HasReceivers
                ? _allMonitoredServices
                : _allMonitoredServices
                    .Where(x => x.LocalStorageAvailable)
                    .ToList();
            // Add filtered items
            foreach (var service in servicesToDisplay){
                MonitoredServices.Add(service);
            }
            // The first visible service is always selected, or null when nothing is visible.
            SelectedService = MonitoredServices.Count > 0 ? MonitoredServices[0] : null;
            IsService = MonitoredServices.Count <= 0;
            IsVisible = MonitoredServices.Count > 0 ? Visibility.Visible.ToString() : Visibility.Hidden.ToString();
        }
        /// <summary>
        /// On failure, a message is shown and HasAvailableServices is set to false. The previous
        /// _allAvailableServices stays in place because the assignment never happens.
        /// </summary>
        public async Task LoadAvailableServicesAsync()
        {
            try
            {
                // Store all available services
                _allAvailableServices = await _genericPluginsService.GetGenericPluginDetails();

                // Apply initial filtering
                ApplyAvailableServicesFilter();
            }
            catch (Exception ex)
            {
                _messageBoxService.Show($"Error fetching services: {ex.Message}", "Error", MessageBoxButton.OK, CustomMessageBox.MessageBoxIcon.Error);
                HasAvailableServices = false;
            }
        }

        /// <summary>
        /// Applies the same receiver rule as the monitored list. HasAvailableServices feeds
        /// CanAddService through the callers that recompute it.
        /// </summary>
        private void ApplyAvailableServicesFilter(){
            // Determine if we should filter by LocalStorageAvailable
            var servicesToDisplay = HasReceivers
                ? _allAvailableServices
                : _allAvailableServices
                    .Where(service => service.LocalStorageAvailable)
                    .ToList();
            HasAvailableServices = servicesToDisplay.Any();

            // Update collections
            AvailableServices = new ObservableCollection<PluginDetailedDto>(servicesToDisplay);
            // The filtered list is reset to the whole available list, whatever SearchText
            // currently holds.
            FilteredAvailableServices = new ObservableCollection<PluginDetailedDto>(AvailableServices);
        }


        #endregion

        #region Private Helper Methods
        /// <summary>
        /// Dims the window with an overlay while the modal AddServiceView is open. The finally
        /// block removes the overlay on every path, including the early return when there is
        /// nothing to add.
        /// </summary>
        [RelayCommand]
        private async void OpenAddServiceDialog()
        {
            ShowDialogOverlay();
            try
            {
                // Plugins are fetched here only when none are loaded yet. An empty result after
                // the fetch ends the flow with a notice.
                if (AvailableServices.Count == 0)
                {
                    await LoadAvailableServicesAsync();
                    if (AvailableServices.Count == 0)
                    {
                        _messageBoxService.Show(
                            "No services available to add.",
                            "Information",
                            MessageBoxButton.OK,
                            CustomMessageBox.MessageBoxIcon.Information
                        );
                        return;
                    }
                }

                // The dialog receives a new list built from AvailableServices, not the bound
                // collection itself.
                var addServiceView = new AddServiceView(AvailableServices.ToList());
                addServiceView.Owner = Application.Current.MainWindow;

                var result = addServiceView.ShowDialog();
                if (result == true &&
                    addServiceView.DataContext is AddServiceDialogViewModel dialogVM &&
                    dialogVM.SelectedService != null)
                {
                    // The overlay is hidden during the add flow and shown again afterwards.
                    // Because SelectAvailableService is async void, this call does not wait for
                    // that flow to finish.
                    HideDialogOverlay();
                    SelectAvailableService(dialogVM.SelectedService);
                    ShowDialogOverlay();
                }
            }
            finally
            {
                HideDialogOverlay();
            }
        }

        [RelayCommand]
        private void OpenDropdown()
        {
            IsDropdownOpen = true;
        }

        /// <summary>
        /// Closes the dropdown, then checks Chrome ports through MediatR. It returns silently on
        /// cancellation and shows the error message (if any) when the check cannot proceed. It then
        /// launches Chrome and asks the user to confirm that the password was saved; only a Yes
        /// adds the service. The loading state is hidden in the finally block on every path.
        /// </summary>
        private async void SelectAvailableService(PluginDetailedDto selectedService)
        {
            IsDropdownOpen = false;

            try
            {
                ShowLoading();

                // Use MediatR to validate Chrome port availability
                var response = await _mediator.Send(new ValidateChromePortsRequest());

                // Handle cancellation
                if (response.WasCancelled){
                    return;
                }

                // Handle failed check
                if (!response.CanProceed){
                    if (!string.IsNullOrEmpty(response.ErrorMessage))
                    {
                        _messageBoxService.Show(
                            response.ErrorMessage,
                            "Warning",
                            MessageBoxButton.OK,
                            CustomMessageBox.MessageBoxIcon.Warning
                        );
                    }
                    return;
                }

                // Proceed to launch Chrome
                if (_chromeService.LaunchChrome(selectedService.PluginUrl)){
                    _messageBoxService.Show(
                        "The Shared User Data Directory of Chrome is already in use. Please wait before retrying.",
                        "Concurrency Warning",
                        MessageBoxButton.OK,
                        CustomMessageBox.MessageBoxIcon.Warning
                    );
                    return;
                }

                var saveConfirmation = _messageBoxService.Show(
                    $"Successfully launched Chrome for {selectedService.PluginName}.\n" +
                    "\nConfirm if you've saved the password in Google Password Manager.",
                    "Save Confirmation",
                    MessageBoxButton.YesNo,
                    CustomMessageBox.MessageBoxIcon.Question
                );

                if (saveConfirmation == MessageBoxResult.Yes){
                    await AddServiceAsync(selectedService);
                }
            }
            catch (Exception ex){
                _messageBoxService.Show(
                    $"Error launching Chrome: {ex.Message}",
                    "Error",
                    MessageBoxButton.OK,
                    CustomMessageBox.MessageBoxIcon.Error
                );
            }
            finally
            {
                HideLoading();
            }
        }

        private async Task AddServiceAsync(PluginDetailedDto selectedPlugin)
        {
            try
            {
                // Stores the credential using the plugin's key, its name and its two availability
                // flags, fixed empty-string and true arguments, and default SampleRateOptions.
                string result = await _addCredentialService.AddCredentialAsync(
                    selectedPlugin.PluginKey,
                    selectedPlugin.PluginName,
                    "",
                    true,
                    selectedPlugin.LACAvailable,
                    selectedPlugin.LocalStorageAvailable,
                    new SampleRateOptions());

                // Success is judged only by whether the returned text contains "Success"; that
                // check also chooses the icon.
                _messageBoxService.Show(
                    result.Contains("Success")
                        ? $"Service added successfully: {selectedPlugin.PluginName}"
                        : $"Failed to add service: {selectedPlugin.PluginName}",
                    "Result",
                    MessageBoxButton.OK,
                    result.Contains("Success") ? CustomMessageBox.MessageBoxIcon.Information : CustomMessageBox.MessageBoxIcon.Warning
                );
                // The list is reloaded after both success and failure, so the view matches
                // whatever was stored.
                await RefreshListAfterServiceUpdateAsync();
            }
            catch (Exception ex)
            {
                _messageBoxService.Show(
                    $"An error occurred while adding service: {ex.Message}",
                    "Error",
                    MessageBoxButton.OK,
                    CustomMessageBox.MessageBoxIcon.Error
                );
                await RefreshListAfterServiceUpdateAsync();
            }
        }

        /// <summary>
        /// Reloads the monitored list and keeps the previous selection by matching CredentialId. It
        /// falls back to the first entry, and to the empty state when nothing is left. Finally, it
        /// starts a fresh fetch of the available plugins.
        /// </summary>
        private async Task RefreshListAfterServiceUpdateAsync()
        {
            ShowLoading();

            // The id is captured before the reload, because the reload disposes and replaces every
            // ServiceViewModel and the old reference would no longer be in the list.
            int? selectedCredentialId = SelectedService?.CredentialId;

            await LoadMonitoredServicesAsync();

            if (selectedCredentialId.HasValue && MonitoredServices.Any())
            {
                var serviceToSelect = MonitoredServices.FirstOrDefault(s => s.CredentialId == selectedCredentialId.Value);
                if (serviceToSelect != null)
                {
                    SelectedService = serviceToSelect;
                    IsService = false;
                    IsVisible = Visibility.Visible.ToString();
                }
                else
                {
                    SelectedService = MonitoredServices[0];
                    IsService = false;
                    IsVisible = Visibility.Visible.ToString();
                }
            }
            else if (MonitoredServices.Count > 0)
            {
                SelectedService = MonitoredServices[0];
                IsService = false;
                IsVisible = Visibility.Visible.ToString();
            }
            else
            {
                SelectedService = null;
                IsService = true;
                IsVisible = Visibility.Hidden.ToString();
            }
            HideLoading();
            // The available-plugin fetch is started without being awaited, so this method returns
            // once the selection is restored.
            LoadAvailableServicesAsync();
        }

        #endregion

        #region Utility Methods
        /// <summary>
        /// Clears the selection, then sets it again through Dispatcher.InvokeAsync, which runs on a
        /// later dispatcher turn. The last selection is used if it is still in the list, otherwise
        /// the first entry; with an empty list, the selection stays null. When the property is
        /// already null, the generated setter skips the equal value, so this does not call
        /// OnSelectedServiceChanged again.
        /// </summary>
        private void EnsureValidSelection()
        {
            if (_lastSelectedService != null && MonitoredServices.Contains(_lastSelectedService))
            {
                // If we lost selection but have a valid last selection, restore it
                SelectedService = null;
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    SelectedService = _lastSelectedService;
                });
                return;
            }

            if (MonitoredServices.Count > 0)
            {
                SelectedService = null;
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    SelectedService = MonitoredServices[0];
                });
            }
        }

        /// <summary>
        /// These four helpers only broadcast state messages; other recipients react to them.
        /// </summary>
        private void ShowLoading()
        {
            WeakReferenceMessenger.Default.Send(new LoadingStateMessage(true));
        }
        private void HideLoading()
        {
            WeakReferenceMessenger.Default.Send(new LoadingStateMessage(false));
        }
        private void ShowDialogOverlay()
        {
            WeakReferenceMessenger.Default.Send(new DialogOverlayMessage(true));
        }

        private void HideDialogOverlay()
        {
            WeakReferenceMessenger.Default.Send(new DialogOverlayMessage(false));
        }

        public void Receive(ReceiversConfigurationChangedMessage message)
        {
            // OnHasReceiversChanged re-filters both lists only when the value actually changes.
            HasReceivers = message.Value;
        }

        public void Receive(RefreshServicesMessage message)
        {
            // Receive must return void, so the refresh is started without being awaited.
            RefreshListAfterServiceUpdateAsync();
        }

        #endregion

        /// <summary>
        /// Any failure returns an empty string, so loading the monitored services continues and
        /// each ServiceViewModel is given an empty path.
        /// </summary>
        public async Task<string> GetLocalStoragePathAsync()
        {
            try
            {
                return await _genericPluginsService.GetLocalStoragePathDetails();
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
