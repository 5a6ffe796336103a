/*
 * Backs the add/edit form for a broker hub receiver. The constructor fills the bound properties
 * from an existing record or with defaults, and each command turns those properties into a DTO
 * through BuildDto. Save calls the receiver service's Save for a new receiver or Update when Id is
 * set; the connection check and buffer clearing call their own service methods. Importing reads
 * credentials and the URL from a JSON file. Each service call is bracketed by loading messages and
 * reports its outcome in a message box, and the view closes the form on CancelRequested or on
 * SaveRequested, which is raised only after a successful save.
 */
using CloudBrokerAgentUI.Core.Interfaces;
using CloudBrokerAgentUI.Core.Models;
using CloudBrokerAgentUI.Core.Utils;
using CloudBrokerAgentUI.Messages;
using CloudBrokerAgentUI.Interfaces;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Win32;
using BravaTia.CloudBrokerAgent.Domain.Responses;
using System.Linq;
using CloudBrokerAgentUI.Views;
using System.Text.Json;
using System.IO;
using System.Windows;

namespace CloudBrokerAgentUI.ViewModels
{
    public partial class AddEditReceiverViewModel : BaseViewModel
    {
        private readonly IReceiverService _receiverService;
        private readonly IMessageBoxService _messageBoxService;

        /// <summary>
        /// Raised on the UI thread so the view can close the form without saving.
        /// </summary>
        public event EventHandler? CancelRequested;
        /// <summary>
        /// Raised through RequestCloseSafe after a save the service reports as successful.
        /// </summary>
        public event EventHandler? SaveRequested;

        /// <summary>
        /// Each [ObservableProperty] field gets a generated property that raises change
        /// notification, which the form's bindings rely on.
        /// </summary>
        [ObservableProperty]
        private string brokerHubUrl = string.Empty;

        [ObservableProperty]
        private string clientId = string.Empty;

        [ObservableProperty]
        private string clientSecret = string.Empty;

        [ObservableProperty]
        private int bufferSizeInMb = 3;

        [ObservableProperty]
        private bool allowBuffering = true;

        [ObservableProperty]
        private int? id;

        [ObservableProperty]
        private bool isCheckingConnection;

        /// <summary>
        /// True once Id holds a value, as it does when the constructor was given an existing
        /// receiver.
        /// </summary>
        public bool IsEditMode => Id.HasValue;
        public string SaveOrUpdateText => "Save";

        public AddEditReceiverViewModel(
            IReceiverService receiverService,
            IMessageBoxService messageBoxService,
            BrokerHubReceiverDto? existing = null)
        {
            _receiverService = receiverService;
            _messageBoxService = messageBoxService;

            if (existing != null)
            {
                Id = existing.Id;
                BrokerHubUrl = existing.Location;
                ClientId = existing.ClientId ?? string.Empty;
                // The stored secret is run through Encryption.SafeDecrypt for display, and
                // BuildDto runs it through Encryption.SafeEncrypt again. An empty or null secret
                // skips both and stays empty.
                ClientSecret = string.IsNullOrEmpty(existing.ClientSecret)
                    ? string.Empty
                    : Encryption.SafeDecrypt(existing.ClientSecret);
                BufferSizeInMb = existing.BufferSizeInMb;
                AllowBuffering = existing.AllowBuffering;
            }
            else
            {
                // Sets the same defaults as the field initializers, 3 MB with buffering on.
                BufferSizeInMb = 3;
                AllowBuffering = true;
            }
        }

        private BrokerHubReceiverDto BuildDto()
        {
            // The request timeout is fixed at 30 seconds and is not editable on the form. The Id
            // is copied as is, so it stays null for a new receiver.
            return new BrokerHubReceiverDto
            {
                Id = Id,
                ClientId = ClientId,
                ClientSecret = string.IsNullOrEmpty(ClientSecret) ? string.Empty : Encryption.SafeEncrypt(ClientSecret),
                Location = BrokerHubUrl,
                RequestTimeoutSeconds = 30,
                BufferSizeInMb = BufferSizeInMb,
                AllowBuffering = AllowBuffering
            };
        }

        [RelayCommand]
        private void Cancel()
        {
            // Dispatcher.Invoke makes the handlers run on the UI thread.
            Application.Current.Dispatcher.Invoke(() => CancelRequested?.Invoke(this, EventArgs.Empty));
        }

        [RelayCommand]
        private async Task SaveAsync()
        {
            // The save is blocked only when URL, client id and secret are all blank. A single
            // filled field lets it go on to the service.
            if (string.IsNullOrWhiteSpace(BrokerHubUrl) &&
                string.IsNullOrWhiteSpace(ClientId) &&
                string.IsNullOrWhiteSpace(ClientSecret))
            {
                _messageBoxService.Show("Fields must be filled before saving.",
                    "Missing Information",
                    MessageBoxButton.OK,
                    CustomMessageBox.MessageBoxIcon.Error,
                    false);
                return;
            }
            bool success = false;
            try
            {
                ShowLoading();

                var dto = BuildDto();
                // A null Id means the receiver has not been stored yet, so Save is used. Otherwise
                // Update is called with the same DTO.
                string result = !Id.HasValue
                    ? await _receiverService.Save(dto)
                    : await _receiverService.Update(dto);

                // Success is read from the returned text. For example, "Update Success" matches
                // case-insensitively, while "Failed" does not.
                success = result.Contains("Success", StringComparison.OrdinalIgnoreCase);

                _messageBoxService.Show(success ? "Settings saved successfully!" : "Failed to save settings.",
                    "Save Settings",
                    MessageBoxButton.OK,
                    success ? CustomMessageBox.MessageBoxIcon.Information : CustomMessageBox.MessageBoxIcon.Error,
                    false);
            }
            catch (Exception ex)
            {
                _messageBoxService.Show($"Error saving settings: {ex.Message}", 
                    "Error", 
                    MessageBoxButton.OK, 
                    CustomMessageBox.MessageBoxIcon.Error,
                    false);
            }
            finally
            {
                // The form closes only on success. After a failure or an exception it stays open
                // with the entered values so they can be corrected.
                HideLoading();

                if (success)
                {
                    RequestCloseSafe();
                }
            }
        }

        [RelayCommand]
        private async Task CheckConnectionAsync()
        {
            if (string.IsNullOrWhiteSpace(BrokerHubUrl) &&
                string.IsNullOrWhiteSpace(ClientId) &&
                string.IsNullOrWhiteSpace(ClientSecret))
            {
                _messageBoxService.Show(
                    "Please fill fields before checking connection.",
                    "Missing Information",
                    MessageBoxButton.OK,
                    CustomMessageBox.MessageBoxIcon.Warning,
                    false);
                return;
            }

            // The flag is set before the try and cleared in finally, so it is reset even when the
            // service throws.
            IsCheckingConnection = true;
            try
            {
                ShowLoading();

                var dto = BuildDto();
                BrokerhubreceiverConnectionResponse result = await _receiverService.CheckByData(dto);

                // The response is shown through its ToString with an information icon, whatever
                // the outcome of the check.
                _messageBoxService.Show(result.ToString(),
                    "Connection Check",
                    MessageBoxButton.OK,
                    CustomMessageBox.MessageBoxIcon.Information,
                    false);
            }
            catch (Exception ex)
            {
                _messageBoxService.Show($"Error checking connection: {ex.Message}",
                    "Error",
                    MessageBoxButton.OK,
                    CustomMessageBox.MessageBoxIcon.Error,
                    false);
            }
            finally
            {
                HideLoading();
                IsCheckingConnection = false;
            }
        }

        [RelayCommand]
        private async Task ClearBufferAsync()
        {
            try
            {
                // A receiver without an Id has nothing stored to clear. The return still passes
                // through finally, so a hide message is sent although no show message was.
                if (!Id.HasValue)
                {
                    _messageBoxService.Show("Failed to clear buffer",
                    "Error clearing buffer",
                    MessageBoxButton.OK,
                    CustomMessageBox.MessageBoxIcon.Error,
                    false);
                    return;
                }

                ShowLoading();
                var result = await _receiverService.ClearBufferByReceiverId(Id.Value);
                _messageBoxService.Show($"{result}", 
                    "Clear Buffer Result:", 
                    MessageBoxButton.OK, 
                    CustomMessageBox.MessageBoxIcon.Information,
                    false);
            }
            catch (Exception ex)
            {
                _messageBoxService.Show($"Error clearing buffer: {ex.Message}", 
                    "Error", 
                    MessageBoxButton.OK, 
                    CustomMessageBox.MessageBoxIcon.Error,
                    false);
            }
            finally
            {
                HideLoading();
            }
        }

        [RelayCommand]
        private async Task ImportAuthorizationFileAsync()
        {
            var openFileDialog = new OpenFileDialog
            {
                DefaultExt = ".json",
                Filter = "JSON files (*.json)|*.json"
            };

            var result = openFileDialog.ShowDialog();
            if (result == true)
            {
                var filePath = openFileDialog.FileName;
                try
                {
                    // A read or deserialization error, such as malformed JSON, is caught below. A
                    // file holding the JSON literal null yields null and takes the else branch.
                    string jsonContent = await File.ReadAllTextAsync(filePath);
                    Receiver? data = JsonSerializer.Deserialize<Receiver>(jsonContent);

                    if (data != null)
                    {
                        // Only the credentials and URL are overwritten. The buffer settings keep
                        // their current values.
                        ClientId = data.ClientId;
                        ClientSecret = data.ClientSecret;
                        // BaseUrl takes precedence over CloudLocation, and "/api/broker-hub" is
                        // appended to whichever is used. A base URL of X becomes X/api/broker-hub,
                        // and with neither value the URL is cleared.
                        BrokerHubUrl = !string.IsNullOrEmpty(data.BaseUrl) ? data.BaseUrl + "/api/broker-hub"
                            : !string.IsNullOrEmpty(data.CloudLocation) ? data.CloudLocation + "/api/broker-hub"
                            : string.Empty;
                    }
                    else
                    {
                        _messageBoxService.Show("Failed to load receiver from the file.",
                            "Error", 
                            MessageBoxButton.OK, 
                            CustomMessageBox.MessageBoxIcon.Error,
                            false);
                    }
                }
                catch (Exception ex)
                {
                    _messageBoxService.Show($"Error reading file: {ex.Message}", 
                        "Error", 
                        MessageBoxButton.OK, 
                        CustomMessageBox.MessageBoxIcon.Error,
                        false);
                }
            }
        }

        private void ShowLoading()
        {
            // Broadcasts on the shared WeakReferenceMessenger, so any recipient registered for
            // LoadingStateMessage can show its indicator.
            WeakReferenceMessenger.Default.Send(new LoadingStateMessage(true));
        }

        private void HideLoading()
        {
            WeakReferenceMessenger.Default.Send(new LoadingStateMessage(false));
        }

        private void RequestCloseSafe()
        {
            // Nothing is raised when there is no application dispatcher or it is shutting down.
            var d = Application.Current?.Dispatcher;
            if (d is null || d.HasShutdownStarted || d.HasShutdownFinished)
                return;

            // On the UI thread the event is raised directly. From any other thread it is
            // marshalled through Invoke.
            if (d.CheckAccess())
            {
                SaveRequested?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                try
                {
                    // An InvalidOperationException from Invoke is absorbed, so it does not escape
                    // SaveAsync's finally block.
                    d.Invoke(() => SaveRequested?.Invoke(this, EventArgs.Empty));
                }
                catch (InvalidOperationException)
                {
                }
            }
        }
    }
}
