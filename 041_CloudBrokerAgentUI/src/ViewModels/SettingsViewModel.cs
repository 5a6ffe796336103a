/*
 * Manages the settings screen: a list of receivers with add, edit, delete and connection-check
 * commands, and a Chrome debug toggle stored through the receiver service. InitializeAsync must
 * run first, since it reads the stored debug flag and loads the receivers; only after that do
 * changes to DebugEnabled start a background update call. Long operations wrap their work in
 * loading-state messages and report results through message boxes. Receiver changes also broadcast
 * whether any receivers exist. Add and edit dialog models are created here and handed to whoever
 * set ShowAddEditViewRequested, and a save in them reloads the list.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;
using System.Threading.Tasks;
using CloudBrokerAgentUI.Core.Interfaces;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using CloudBrokerAgentUI.Core.Models;
using CloudBrokerAgentUI.Messages;
using CloudBrokerAgentUI.Interfaces;
using CloudBrokerAgentUI.Views;
using System.Linq;
using BravaTia.CloudBrokerAgent.Domain.Enums;

namespace CloudBrokerAgentUI.ViewModels;

public partial class SettingsViewModel : BaseViewModel
{
    private readonly IReceiverService _receiverService;
    private readonly IMessageBoxService _messageBoxService;
    private readonly ILogger<SettingsViewModel> _logger;
    /// <summary>
    /// Holds the last value broadcast. It starts false, so an empty first load sends no message.
    /// </summary>
    private bool _hasConfiguredReceivers;
    /// <summary>
    /// Set at the end of InitializeAsync; until then, assigning DebugEnabled does not call the
    /// service.
    /// </summary>
    private bool _isInitialized;
    /// <summary>
    /// Raised while a failed update puts DebugEnabled back, so the revert is not sent to the
    /// service as a new toggle.
    /// </summary>
    private bool _isRevertingDebugEnabled;

    public bool HasConfiguredReceivers => _hasConfiguredReceivers;
    /// <summary>
    /// Set by the view layer; when it is null, the add and edit commands build a dialog model that
    /// is never shown.
    /// </summary>
    public Action<AddEditReceiverViewModel>? ShowAddEditViewRequested { get; set; }

    [ObservableProperty]
    private ObservableCollection<BrokerHubReceiverDto> _brokerHubReceiversArray = new();

    [ObservableProperty]
    private BrokerHubReceiverDto? _selectedReceiver;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsDebugEnabledStateText))]
    private bool _debugEnabled;

    public string IsDebugEnabledStateText => DebugEnabled ? "Enabled" : "Disabled";

    public SettingsViewModel(IReceiverService receiverService, IMessageBoxService messageBoxService, ILogger<SettingsViewModel> logger)
    {
        _receiverService = receiverService;
        _messageBoxService = messageBoxService;
        _logger = logger;
    }

    /// <summary>
    /// Pushes the new flag to the service and treats an empty reply, or one containing "Success",
    /// as success. For example, a reply of "Timeout" or a thrown exception sets DebugEnabled back
    /// to the opposite of value. This runs off the UI thread, so messages go through ShowMessage.
    /// </summary>
    private async Task UpdateDebugEnabledAsync(bool value)
    {
        try
        {
            ShowLoading();
            var result = await _receiverService.UpdateChromeEnabled(value);
            HideLoading();

            if (string.IsNullOrEmpty(result) || result.Contains("Success"))
            {
                // A later toggle has already replaced this value; its own call reports the outcome.
                if (DebugEnabled != value)
                {
                    return;
                }
                OnPropertyChanged(nameof(IsDebugEnabledStateText));
                ShowMessage($"ChromeDebug {(DebugEnabled ? "enabled" : "disabled")} successfull.", "Success");
            }
            else
            {
                // The guard flag keeps OnDebugEnabledChanged from starting another update for this
                // revert.
                _isRevertingDebugEnabled = true;
                DebugEnabled = !value;
                _isRevertingDebugEnabled = false;
                OnPropertyChanged(nameof(IsDebugEnabledStateText));
                // DebugEnabled now holds the reverted value, so the text reports the state the
                // flag was returned to, not the state requested.
                ShowMessage($"LAC {(DebugEnabled ? "enabled" : "disabled")} Operation failed: {result}", "Error", true);
            }
        }
        catch (Exception ex)
        {
            HideLoading();
            ShowMessage($"Error in setting the Chrome Debug Mode : {ex.Message}", "Error", true);
            _isRevertingDebugEnabled = true;
            DebugEnabled = !value;
            _isRevertingDebugEnabled = false;
            OnPropertyChanged(nameof(IsDebugEnabledStateText));
        }
    }

    partial void OnSelectedReceiverChanged(BrokerHubReceiverDto? value)
    {
        // The selection decides whether the receiver commands can run, so their enabled state is
        // re-queried on each change.
        CheckConnectionCommand.NotifyCanExecuteChanged();
        DeleteCommand.NotifyCanExecuteChanged();
        OpenEditDialogCommand.NotifyCanExecuteChanged();
    }

    partial void OnDebugEnabledChanged(bool value)
    {
        // Skips the initial value loaded from the service and any revert made after a failed
        // update.
        if (!_isInitialized || _isRevertingDebugEnabled)
        {
            return;
        }

        // Runs fire-and-forget on the thread pool; failures of the service call are caught inside
        // UpdateDebugEnabledAsync.
        _ = Task.Run(async () => await UpdateDebugEnabledAsync(value));
    }

    public async Task InitializeAsync()
    {
        // A repeated call only logs a warning, so the stored flag and the list are not reloaded.
        if (_isInitialized)
        {
            _logger.LogWarning("SettingsViewModel already initialized");
            return;
        }

        try
        {
            // Assigned before _isInitialized is set, so this read is not sent back to the service.
            DebugEnabled = await _receiverService.GetChromeDebug();
            // LoadRecieverAsync reports its own failures and does not rethrow, so a failed load
            // still leaves the model initialized.
            await LoadRecieverAsync();
            _isInitialized = true;
            _logger.LogDebug("SettingsViewModel initialized successfully");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to initialize SettingsViewModel");
            // A failure reading the debug flag reaches the caller, and _isInitialized stays false
            // so a later call can try again.
            throw;
        }
    }

    private void UpdateHasConfiguredReceivers()
    {
        // A null collection makes the comparison null, which counts as false.
        var hasReceivers = BrokerHubReceiversArray?.Count > 0;
        // The message is sent only when the answer flips, for example from zero receivers to one,
        // not on every reload.
        if (_hasConfiguredReceivers == hasReceivers)
            return;

        _hasConfiguredReceivers = hasReceivers;
        WeakReferenceMessenger.Default.Send(new ReceiversConfigurationChangedMessage(hasReceivers));
        _logger.LogDebug("Receivers configuration changed: HasConfiguredReceivers = {HasReceivers}", hasReceivers);
    }

    public async Task LoadRecieverAsync()
    {
        ShowLoading();
        try
        {
            var receivers = await _receiverService.GetAll();
            // The whole collection is replaced rather than edited, which raises one change for
            // BrokerHubReceiversArray; a null result becomes an empty list.
            BrokerHubReceiversArray = receivers is not null
                ? new ObservableCollection<BrokerHubReceiverDto>(receivers)
                : new ObservableCollection<BrokerHubReceiverDto>();
            // Picks the first receiver, or null when the list is empty; this also refreshes
            // command states through OnSelectedReceiverChanged.
            SelectedReceiver = BrokerHubReceiversArray.FirstOrDefault();
            UpdateHasConfiguredReceivers();
        }
        catch (Exception ex)
        {
            // The existing list and selection are kept when loading fails.
            _logger.LogError(ex, "Failed to load receivers");
            _messageBoxService.Show($"Failed to load receivers: {ex.Message}", "Error", MessageBoxButton.OK, CustomMessageBox.MessageBoxIcon.Error);
        }
        finally
        {
            HideLoading();
        }
    }

    [RelayCommand]
    private void OpenAddDialog()
    {
        // Passes no receiver, whereas the edit dialog passes the selected one.
        var vm = new AddEditReceiverViewModel(_receiverService, _messageBoxService, null);
        // The list is reloaded after each save so new or changed entries appear and the first one
        // is selected.
        vm.SaveRequested += async (_, __) =>
        {
            await LoadRecieverAsync();
        };
        ShowAddEditViewRequested?.Invoke(vm);
    }

    [RelayCommand]
    private void OpenEditDialog()
    {
        if (SelectedReceiver == null)
            return;

        var vm = new AddEditReceiverViewModel(_receiverService, _messageBoxService, SelectedReceiver);
        vm.SaveRequested += async (_, __) =>
        {
            await LoadRecieverAsync();
        };
        ShowAddEditViewRequested?.Invoke(vm);
    }

    [RelayCommand]
    private async Task DeleteAsync()
    {
        if (SelectedReceiver == null)
            return;

        // Nothing is deleted unless the user answers Yes.
        var result = _messageBoxService.Show(
            "Are you sure you want to delete this receiver?",
            "Confirm Deletion",
            MessageBoxButton.YesNo,
            CustomMessageBox.MessageBoxIcon.Question);

        if (result != MessageBoxResult.Yes)
            return;

        // Together with the reload, this sends loading-state messages in the order true, true,
        // false, false.
        ShowLoading();
        try
        {
            await _receiverService.Delete(SelectedReceiver.Id);
            // Reloading resets the selection to the first remaining receiver.
            await LoadRecieverAsync();
        }
        catch (Exception ex)
        {
            _messageBoxService.Show($"Error deleting receiver: {ex.Message}", "Error", MessageBoxButton.OK, CustomMessageBox.MessageBoxIcon.Error);
        }
        finally
        {
            HideLoading();
        }
    }

    /// <summary>
    /// Enabled only while a receiver is selected.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanCheckConnection))]
    private async Task CheckConnection()
    {
        // A selected receiver without an Id is skipped without any message.
        if (SelectedReceiver?.Id is null)
            return;

        ShowLoading();
        try
        {
            var response = await _receiverService.CheckById(SelectedReceiver.Id.Value);

            // Updates the status on the selected item itself, so every view bound to that item
            // sees the result.
            SelectedReceiver.ConnectionStatus = response.Status;

            switch (response.Status)
            {
                case BrokerhubreceiverConnectionStatus.Ok:
                    _messageBoxService.Show("Connection OK", "Check Connection", MessageBoxButton.OK, CustomMessageBox.MessageBoxIcon.Information);
                    break;
                case BrokerhubreceiverConnectionStatus.Failed:
                    _messageBoxService.Show(
                        string.IsNullOrWhiteSpace(response.Message) ? "Connection failed" : $"Connection failed: {response.Message}",
                        "Check Connection",
                        MessageBoxButton.OK,
                        CustomMessageBox.MessageBoxIcon.Error);
                    break;
                // Any status other than Ok or Failed is reported as unknown, with the service
                // message appended when it is not blank.
                default:
                    _messageBoxService.Show(
                        string.IsNullOrWhiteSpace(response.Message) ? "Connection status: Unknown" : $"Connection status: Unknown. {response.Message}",
                        "Check Connection",
                        MessageBoxButton.OK,
                        CustomMessageBox.MessageBoxIcon.Information);
                    break;
            }
        }
        catch (Exception ex)
        {
            if (SelectedReceiver != null)
            {
                // A thrown error is recorded on the item as a failed connection.
                SelectedReceiver.ConnectionStatus = BrokerhubreceiverConnectionStatus.Failed;
            }
            _messageBoxService.Show($"Connection failed: {ex.Message}", "Check Connection", MessageBoxButton.OK, CustomMessageBox.MessageBoxIcon.Error);
        }
        finally
        {
            HideLoading();
        }
    }

    private bool CanCheckConnection() => SelectedReceiver != null;

    private MessageBoxResult ShowMessage(string message, string caption, bool isError = false)
    {
        // When already on the UI thread, the box is shown directly; Dispatcher.Invoke is used only
        // for callers on other threads, such as the background debug update.
        if (Application.Current.Dispatcher.CheckAccess())
        {
            return CustomMessageBox.Show(
                Application.Current.MainWindow,
                message,
                caption,
                MessageBoxButton.OK,
                isError ? CustomMessageBox.MessageBoxIcon.Error : CustomMessageBox.MessageBoxIcon.Information);
        }
        return Application.Current.Dispatcher.Invoke(() => CustomMessageBox.Show(
            Application.Current.MainWindow,
            message,
            caption,
            MessageBoxButton.OK,
            isError ? CustomMessageBox.MessageBoxIcon.Error : CustomMessageBox.MessageBoxIcon.Information));
    }

    /// <summary>
    /// Loading state is not tracked here; each call just sends a message to whoever listens.
    /// </summary>
    private void ShowLoading()
    {
        WeakReferenceMessenger.Default.Send(new LoadingStateMessage(true));
    }

    private void HideLoading()
    {
        WeakReferenceMessenger.Default.Send(new LoadingStateMessage(false));
    }
}
