/*
 * Backs one service row in the UI. It is built from a PluginsRecord, exposes observable properties
 * for bindings, and turns user commands into calls on the credential, synchronize, delete,
 * troubleshoot, listed-tenants and Chrome services, all taken from App.ServiceProvider. After
 * construction, changes to LAC, local storage, connection state, sample rate and SSO type are
 * written back through the generated OnXChanged hooks, which start each save on a pool thread with
 * Task.Run. The LAC, local storage and connection saves restore the old value through the backing
 * field when they fail, so the hook does not fire again. While a synchronization runs, a polling
 * subscription keyed by the credential id delivers ScanStatusDto updates, which are applied on the
 * UI dispatcher and recompute the icon and message texts. Loading state and list refreshes are
 * broadcast on WeakReferenceMessenger.Default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CloudBrokerAgentUI.Core.Interfaces;
using CloudBrokerAgentUI.Core.Models;
using CloudBrokerAgentUI.CQRS.Chrome;
using CloudBrokerAgentUI.Messages;
using CloudBrokerAgentUI.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using BravaTia.CloudBrokerAgent.Domain.Enums;
using BravaTia.CloudBrokerAgent.Domain.ValueObjects;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Models;
using BravaTia.CloudBrokerAgent.Plugins.Extensions;
using System.Collections.ObjectModel;
using Microsoft.Extensions.Logging;
using System.Windows;
using CloudBrokerAgentUI.Core.Utils;
using System.Windows.Threading;
using ScanStatus = CloudBrokerAgentUI.Core.Models.ScanStatus;

namespace CloudBrokerAgentUI.ViewModels
{
    public partial class ServiceViewModel : BaseViewModel
    {
        /// <summary>
        /// Poll interval passed to _pollingService.Subscribe in StartStatusPolling, together with
        /// the credential id as the subscription key.
        /// </summary>
        private const int PollIntervalInSeconds = 5;
        /// <summary>
        /// Resolved in the constructor. Subscribe and Unsubscribe both use CredentialId.ToString()
        /// as the key, so CredentialId must not change between them or StopStatusPolling will not
        /// end the subscription that was started.
        /// </summary>
        private readonly ICredentialStatusPollingService? _pollingService;
        [ObservableProperty]
        private string _pluginName;

        [ObservableProperty]
        private int _iD;

        [ObservableProperty]
        private string _pluginNameUserText;

        [ObservableProperty]
        private int _records;

        [ObservableProperty]
        private int _key;

        [ObservableProperty]
        private int _credentialId;

        /// <summary>
        /// Latest scan status. OnStatusReceived replaces it on the UI thread, and the icon and
        /// message helpers read it; a null Status is treated as an unknown state.
        /// </summary>
        [ObservableProperty]
        private ScanStatus _status;

        [ObservableProperty]
        private string _pluginKey;

        /// <summary>
        /// After construction, a change is saved through OnLacEnabledChanged and UpdateLacAsync.
        /// </summary>
        [ObservableProperty]
        private bool _lacEnabled;

        [ObservableProperty]
        private bool _lacAvailable;

        /// <summary>
        /// After construction, a change is saved through OnLocalStorageEnabledChanged and
        /// UpdateLocalStorageAndSetTextAsync.
        /// </summary>
        [ObservableProperty]
        private bool _localStorageEnabled;
        [ObservableProperty]
        private bool _localStorageAvailable;
        [ObservableProperty]
        private bool _sSOAvailable;

        [ObservableProperty]
        private string _pluginUrl;

        /// <summary>
        /// True means the service is active and false means paused. After construction, a change
        /// calls Release or Pause through ToggleConnectionState, and the value also chooses between
        /// the live texts and icons and the paused ones.
        /// </summary>
        [ObservableProperty]
        private bool _isRelease;

        [ObservableProperty]
        private bool _credentialStoreRequire;

        /// <summary>
        /// True while the credential edit panel is open. EditCommand sets it; Cancel and a
        /// successful Save clear it.
        /// </summary>
        [ObservableProperty]
        private bool _editProtect;

        [ObservableProperty]
        private string _iconPath;

        [ObservableProperty]
        private string _syncStatusMessage;

        [ObservableProperty]
        private string _serviceIconPath;

        [ObservableProperty]
        private string _lastSyncData;

        [ObservableProperty]
        private bool _accountUrlRequire;

        /// <summary>
        /// The three sample rate properties are always saved together, so a change to any one of
        /// them writes all three through UpdateSampleRateOptionsAsync.
        /// </summary>
        [ObservableProperty]
        private SampleRate _selectedSampleRate;

        [ObservableProperty]
        private TimeOnly _dailyExecutionTime;

        [ObservableProperty]
        private int _hourlyIntervalMinutes;

        /// <summary>
        /// Visibility flags start hidden. The constructor sets them from the record, and edit mode
        /// hides the LAC, local storage and SSO panels while it shows the edit-protect panel.
        /// </summary>
        [ObservableProperty]
        private Visibility _isSSOVisible = Visibility.Hidden;

        [ObservableProperty]
        private Visibility _isLACVisible = Visibility.Hidden;

        [ObservableProperty]
        private Visibility _isLocalStorageVisible = Visibility.Hidden;
        [ObservableProperty]
        private Visibility _isCredentialStore = Visibility.Hidden;

        [ObservableProperty]
        private Visibility _isEdit;

        [ObservableProperty]
        private Visibility _isEditProtect = Visibility.Hidden;

        [ObservableProperty]
        private Visibility _isAccountUrl =Visibility.Hidden;

        [ObservableProperty]
        private string _messageData;

        [ObservableProperty]
        private string _userName = string.Empty;

        [ObservableProperty]
        private string _accountUrl = string.Empty;

        [ObservableProperty]
        private string _sSOData = string.Empty;

        /// <summary>
        /// Holds the decrypted password while the edit panel is in use. Save encrypts it with
        /// Encryption.SafeEncrypt before sending it.
        /// </summary>
        [ObservableProperty]
        private string _clientSecret = string.Empty;

        /// <summary>
        /// Shows the loading text until the constructor replaces it with
        /// LocalStorageEnabledFixedText or Disabled.
        /// </summary>
        [ObservableProperty]
        private string? _isLocalStorageEnabledStateText = "Loading...";

        /// <summary>
        /// Text used for the enabled state, taken from the constructor's localStorage argument.
        /// </summary>
        [ObservableProperty]
        private string _localStorageEnabledFixedText;

        [ObservableProperty]
        private bool _whiteListAvailable;

        [ObservableProperty]
        private Visibility _isWhiteListVisible = Visibility.Hidden;

        /// <summary>
        /// After construction, a change copies its Value into SSOData and saves it through
        /// UpdateSSODataAsync. A null selection is ignored.
        /// </summary>
        [ObservableProperty]
        private SSODataType? _selectedSSOType;
        /// <summary>
        /// Readonly flag set near the end of the constructor. Every OnXChanged hook returns early
        /// while it is false, so the assignments made from the record do not start any saves.
        /// </summary>
        private readonly bool _isInitialized;
        /// <summary>
        /// These services are looked up from App.ServiceProvider in the constructor; when there is
        /// no provider they stay null.
        /// </summary>
        private readonly IChromeService _chromeService;
        private readonly ISynchronizeService _synchronizeService;
        private readonly IDeleteService _deleteService;
        private readonly ITroubleshootService _troubleshootService;
        private readonly ICredentialService _credentialService;
        private readonly IListedTenantsService _listedTenantsService;
        private readonly ILogger<ServiceViewModel> _logger;
        private readonly IReceiverService _receiverService;
        private readonly IMediator _mediator;

        /// <summary>
        /// Computed from IsRelease and not raised by the generated setter, so code that changes
        /// IsRelease raises PropertyChanged for this name itself.
        /// </summary>
        public string ConnectionStateText => IsRelease ? "Active" : "Paused";
        /// <summary>
        /// Computed from LacEnabled; UpdateLacAsync raises its change by hand after a successful
        /// save.
        /// </summary>
        public string IsLacEnabledStateText => LacEnabled ? "Enabled" : "Disabled";
        /// <summary>
        /// Never null after construction. It stays empty unless the record has SSO available with
        /// at least one dropdown option.
        /// </summary>
        public ObservableCollection<SSODataType> SSOTypeOptions { get; }

        /// <summary>
        /// Copies the record into the bound properties, resolves the services, and then arms the
        /// change hooks. The order matters: IsRelease and Status are set before the icon and
        /// message helpers read them, and _pollingService is resolved before StartStatusPolling
        /// uses it.
        /// </summary>
        public ServiceViewModel(PluginsRecord record, string localStorage)
        {
            PluginName = record.PluginName;
            PluginNameUserText = record.PluginName + " User Information";
            // Options are built only when SSO is available and the dropdown has at least one
            // option; otherwise the collection stays empty.
            if (record.SsoAvailable
                && record.SSODorpDownDto != null
                && record.SSODorpDownDto.Options != null
                && record.SSODorpDownDto.Options.Count() > 0)
            {
                SSOTypeOptions = new ObservableCollection<SSODataType>();
                foreach (var option in record.SSODorpDownDto.Options)
                {
                    // Each option is a pair, and Item1 and Item2 are passed to SSODataType in that
                    // order.
                    SSOTypeOptions.Add(new SSODataType(option.Item1, option.Item2));
                }
            }
            else
            {
                SSOTypeOptions = new ObservableCollection<SSODataType>();
            }
            
            Records = record.Records;
            Key = record.Key;
            CredentialId = record.CredentialId;
            Status = record.Status;
            PluginKey = record.PluginKey;
            LacEnabled = record.LacEnabled;
            LacAvailable = record.LacAvailable;
            LocalStorageEnabled = record.LocalStorageEnabled;
            LocalStorageAvailable = record.LocalStorageAvailable;
            IsLocalStorageVisible = record.LocalStorageAvailable ? Visibility.Visible : Visibility.Hidden;
            // Enum.Parse throws if PluginKey is null or does not parse as a PluginType, so the
            // record must carry a valid key.
            var pluginType = Enum.Parse<PluginType>(PluginKey);
            // Whitelist availability comes from the plugin type through IsListedTenantsType, not
            // from the record.
            WhiteListAvailable = pluginType.IsListedTenantsType();
            IsWhiteListVisible = WhiteListAvailable ? Visibility.Visible : Visibility.Hidden;
            SSOAvailable = record.SsoAvailable;
            IsSSOVisible = record.SsoAvailable ? Visibility.Visible : Visibility.Hidden;
            SSOData = record.Sso;
            if (record.SsoAvailable)
            {
                // Picks the option whose Value equals the stored SSO string, or else the first
                // option. When SSO is available the options list must not be empty, because First
                // throws on an empty collection.
                SelectedSSOType = SSOTypeOptions.FirstOrDefault(s => s.Value == record.Sso) ?? SSOTypeOptions.First();
            }
            SelectedSampleRate = record.SampleRateOptions.SampleRate;
            DailyExecutionTime = record.SampleRateOptions.DailyExecutionTime;
            HourlyIntervalMinutes = record.SampleRateOptions.HourlyIntervalMinutes;
            CredentialStoreRequire = record.IsCredentialStore;
            AccountUrlRequire = record.IsAccountUrlStore;
            IsLACVisible = record.LacAvailable ? Visibility.Visible : Visibility.Hidden;
            IsCredentialStore = record.IsCredentialStore ? Visibility.Visible : Visibility.Hidden;
            EditProtect = false;
            IsEdit = Visibility.Visible;
            IsEditProtect = Visibility.Hidden;
            PluginUrl = record.PluginUrl;
            IsRelease = record.IsRelease;
            // U is the universal full date/time format, so the last update is shown converted to
            // UTC.
            LastSyncData = record.Status.LastUpdate.ToString("U");

            // These four helpers read IsRelease and Status, which are set above.
            IconPath = GetIconPath();
            ServiceIconPath = GetServiceIconPath();
            SyncStatusMessage = GetSyncStatusMessage();
            UserName = string.Empty;
            MessageData = GetStatusMessage();
            ClientSecret = "Password";

            _chromeService = App.ServiceProvider?.GetService<IChromeService>();
            _synchronizeService = App.ServiceProvider?.GetService<ISynchronizeService>();
            _deleteService = App.ServiceProvider?.GetService<IDeleteService>();
            _troubleshootService = App.ServiceProvider?.GetService<ITroubleshootService>();
            _listedTenantsService = App.ServiceProvider?.GetService<IListedTenantsService>();
            _credentialService = App.ServiceProvider?.GetService<ICredentialService>();
            _pollingService = App.ServiceProvider?.GetService<ICredentialStatusPollingService>();
            _logger = App.ServiceProvider?.GetService<ILogger<ServiceViewModel>>();
            _mediator = App.ServiceProvider?.GetService<IMediator>();
            _receiverService = App.ServiceProvider?.GetService<IReceiverService>();
            // From here on, changes to the hooked properties are persisted.
            _isInitialized = true;
            LocalStorageEnabledFixedText = localStorage;
            // When local storage is enabled the state text is the supplied localStorage string;
            // otherwise it is Disabled.
            IsLocalStorageEnabledStateText = LocalStorageEnabled ? localStorage: "Disabled";
            // Start polling for status updates for this service
            if(record.Status.Status == SyncStatus.Processing && IsRelease) 
            {
                // At construction, only a service that is active and mid-synchronization is
                // polled; Synchronize starts polling for the others later.
                StartStatusPolling();    
            }
           
        }

        /// <summary>
        /// A paused service shows a fixed hint. An active service shows Status.Message, or an empty
        /// string when Status is null.
        /// </summary>
        private string GetStatusMessage()
        {
            return IsRelease ? (Status != null ? Status.Message : string.Empty) : "Monitoring is paused. Use 'Resume/Pause' toggle to activate it";
        }

        /// <summary>
        /// A paused service always gets the pause icon. An active service maps Processing, Ok and
        /// Error to their own icons, and any other value, including a null Status, falls to the
        /// processing icon.
        /// </summary>
        private string GetIconPath()
        {
            return IsRelease ? Status?.Status switch
            {
                SyncStatus.Processing => "../Assets/processing.png",
                SyncStatus.Ok => "../Assets/checklist.png",
                SyncStatus.Error => "../Assets/exclamation-triangle.png",
                _ => "../Assets/processing.png"
            } : "../Assets/pausebutton.png";
        }
        /// <summary>
        /// Built the same way as GetIconPath. An active service with a null Status gives Status
        /// unknown., and a paused service gives Paused.
        /// </summary>
        private string GetSyncStatusMessage()
        {
            return IsRelease ? Status?.Status switch
            {
                SyncStatus.Processing => "Synchronization under process",
                SyncStatus.Ok => "Ok",
                SyncStatus.Error => "Error",
                _ => "Status unknown."
            } : "Paused";
        }
        /// <summary>
        /// Only an active service in the Error state gets a service icon, the warning triangle;
        /// every other case returns null. ConnectionStateText only yields Active or Paused, so
        /// those two arms decide the result.
        /// </summary>
        private string GetServiceIconPath()
        {
            return ConnectionStateText switch
            {
                "Active" => Status?.Status switch
                {
                    SyncStatus.Error => "../Assets/exclamation-triangle.png",
                    SyncStatus.Ok => null,
                    _ => null
                },
                "Paused" => null,
                "Disabled" => null,
                _ => null
            };
            
        }

        /// <summary>
        /// Opens the credential edit panel, but only when a credential store is required and the
        /// panel is not already open. It fills UserName, ClientSecret, ID and AccountUrl from the
        /// stored protected record for PluginKey, and decrypts the password unless it is empty.
        /// When nothing is stored, the current values stay as they are.
        /// </summary>
        [RelayCommand]
        private async Task EditCommand()
        {
            if (CredentialStoreRequire && !EditProtect)
            {
                var protectCredentialFromDB = await _credentialService.GetProtectCredentialDataPlugin(PluginKey);
                if(protectCredentialFromDB != null)
                {
                    UserName = protectCredentialFromDB.UserName;
                    ClientSecret = string.IsNullOrEmpty(protectCredentialFromDB.Password) ? string.Empty : Encryption.SafeDecrypt(protectCredentialFromDB.Password);
                    ID = protectCredentialFromDB.Id;
                    AccountUrl = protectCredentialFromDB.AccountUrl;
                }
                    
                // Edit mode hides whichever of the LAC, local storage and SSO panels this plugin
                // has and shows the edit-protect panel; Cancel and Save reverse this.
                EditProtect = true;
                IsEdit = Visibility.Hidden;
                IsEditProtect = Visibility.Visible;
                // The account URL field is shown only when the plugin requires one.
                IsAccountUrl = AccountUrlRequire ? Visibility.Visible : Visibility.Hidden;
                if (LacAvailable)
                {
                    IsLACVisible = Visibility.Hidden;
                }
                if (LocalStorageAvailable)
                {
                    IsLocalStorageVisible = Visibility.Hidden;
                }
                if (SSOAvailable)
                {
                    IsSSOVisible = Visibility.Hidden;
                }

            }
        }
        /// <summary>
        /// Leaves edit mode without saving. It shows the panels EditCommand hid again and hides the
        /// account URL field; the typed values stay in the properties.
        /// </summary>
        [RelayCommand]
        private Task Cancel()
        {
            if (CredentialStoreRequire && EditProtect)
            {
                EditProtect = false;
                IsEdit = Visibility.Visible;
                IsEditProtect = Visibility.Hidden;
                IsAccountUrl = Visibility.Hidden;
                if (LacAvailable)
                {
                    IsLACVisible = Visibility.Visible;
                }
                if (LocalStorageAvailable)
                {
                    IsLocalStorageVisible = Visibility.Visible;
                }
                if (SSOAvailable)
                {
                    IsSSOVisible = Visibility.Visible;
                }
            }
            return Task.CompletedTask;
        }
        /// <summary>
        /// Saves the typed credentials as a protected record, then refreshes the services list.
        /// </summary>
        [RelayCommand]
        private async Task Save()
        {
            // Both user name and password are required, and when either is empty nothing is saved.
            // If an account URL is also required and empty, the account URL message is shown
            // instead of the user name message.
            if(string.IsNullOrEmpty(UserName) || string.IsNullOrEmpty(ClientSecret))
            {
                if (AccountUrlRequire && string.IsNullOrEmpty(AccountUrl))
                {
                    ShowMessage("Account Url is missing.", "Error", true);
                    return;
                }
                ShowMessage("User name or password is missing.", "Error", true);
                return;
            }
            try
            {
                ShowLoading();
                var credentialDataFromDB = await _credentialService.GetByIdCredentialData(CredentialId);

                // The password is encrypted before it leaves the view model. The record is keyed
                // by CredentialId, and its plugin type is the int Key cast to PluginType.
                var credentialProtect = new ProtectCredentialsDto()
                {
                    UserName = UserName,
                    Password = string.IsNullOrEmpty(ClientSecret) ? string.Empty : Encryption.SafeEncrypt(ClientSecret),
                    Id = CredentialId,
                    AccountUrl = AccountUrl,
                    PluginType = (PluginType)Key
                };
                var result = await _credentialService.AddUpdateProtectCredentialsData(credentialProtect);
                HideLoading();

                // Service results are strings: null, empty, or any text containing Success counts
                // as success, and anything else is shown as the failure reason. Every save in this
                // class uses the same rule.
                if (string.IsNullOrEmpty(result) || result.Contains("Success"))
                {
                    ShowMessage("Data Save successful for " + PluginName + ".", "Success");
                    // On success, edit mode is left and the panels hidden by EditCommand are shown
                    // again.
                    if (CredentialStoreRequire && EditProtect)
                    {
                        EditProtect = false;
                        IsEdit = Visibility.Visible;
                        IsEditProtect = Visibility.Hidden;
                        if (LacAvailable)
                        {
                            IsLACVisible = Visibility.Visible;
                        }
                        if (LocalStorageAvailable)
                        {
                            IsLocalStorageVisible = Visibility.Visible;
                        }
                        if (SSOAvailable)
                        {
                            IsSSOVisible = Visibility.Visible;
                        }
                    }
                }
                else
                {
                    ShowMessage("Save Operation failed: " + result, "Error", true);
                }
                // The list is refreshed after both success and failure, and also from the catch
                // block.
                RefreshServicesList();
            }
            catch (Exception ex)
            {
                // HideLoading is repeated here because an exception before the try block's
                // HideLoading would leave the indicator on.
                HideLoading();
                RefreshServicesList();
                ShowMessage("Error Save User Data " + PluginName + ": " + ex.Message, "Error", true);
            }
            
        }
        /// <summary>
        /// Asks the synchronize service to create a job for CredentialId. On success it starts
        /// status polling so the row follows the job. The finally block clears the loading state on
        /// every path.
        /// </summary>
        [RelayCommand]
        private async Task Synchronize()
        {
            if (string.IsNullOrEmpty(PluginName))
            {
                ShowMessage("Plugin name is missing.", "Error", true);
                return;
            }
            try
            {
                ShowLoading();

                var result = await _synchronizeService.SynchronizeAsync(this.CredentialId);

                if (result.Success)
                {
                    StartStatusPolling();    
                    ShowMessage("Job was successfully created for synchronization for " + PluginName + ".", "Success");
                }
                else
                {
                    ShowMessage(result.ErrorMessage ?? "Unknown error occurred.", "Error", true);
                }
            }
            catch (Exception ex)
            {
                ShowMessage("Error synchronizing " + PluginName + ": " + ex.Message, "Error", true);
            }
            finally
            {
                HideLoading();
            }
        }

        /// <summary>
        /// Deletes by PluginKey and then broadcasts a list refresh so the row's owner can reload.
        /// When the delete throws, only the error is shown and no refresh is sent.
        /// </summary>
        [RelayCommand]
        private async Task DeleteAsync()
        {
            if (string.IsNullOrEmpty(this.PluginKey))
            {
                ShowMessage("Plugin key is missing.", "Error", true);
                return;
            }

            try
            {
                ShowLoading();

                await _deleteService.Delete(this.PluginKey);
                HideLoading();
                RefreshServicesList();
                ShowMessage("Successfully deleted " + PluginName + ".", "Success");
            }
            catch (Exception ex)
            {
                HideLoading();
                ShowMessage("Error deleting " + PluginName + ": " + ex.Message, "Error", true);
            }
        }

        /// <summary>
        /// Opens Chrome on PluginUrl after the mediator's port validation. A cancelled validation
        /// returns silently, and a refusal shows the validation error only if one is given. The
        /// finally block hides the loading indicator on each of these returns.
        /// </summary>
        [RelayCommand]
        private async Task Relogin()
        {
            if (string.IsNullOrEmpty(this.PluginUrl))
            {
                ShowMessage("Plugin URL is missing.", "Error", true);
                return;
            }

            try
            {
                ShowLoading();

                _logger?.LogInformation("Starting Relogin process for {PluginName} with URL: {PluginUrl}", 
                    PluginName, PluginUrl);
            
                // Validate Chrome ports before launching
                var validationResult = await _mediator.Send(new ValidateChromePortsRequest());
            
                // Handle cancellation - stop process execution silently
                if (validationResult.WasCancelled)
                {
                    _logger?.LogInformation("User cancelled Chrome port validation");
                    return;
                }
            
                if (!validationResult.CanProceed)
                {
                    if (!string.IsNullOrEmpty(validationResult.ErrorMessage))
                    {
                        ShowMessage(validationResult.ErrorMessage, "Error", true);
                    }
                    return;
                }

                LaunchChromeAndShowResult();    
                
            }
            catch (Exception ex)
            {
                ShowMessage("Error launching Chrome for " + PluginUrl + ": " + ex.Message, "Error", true);
            }
            finally
            {
                HideLoading();
            }
        }

        /// <summary>
        /// Sets IsLoading around the launch and then reports the result. A true result from
        /// LaunchChrome is shown as a warning that the shared Chrome user data directory is in use,
        /// and false is shown as a successful launch.
        /// </summary>
        private void LaunchChromeAndShowResult()
        {
            IsLoading = true;
            var chromeRunning = _chromeService.LaunchChrome(this.PluginUrl);

            IsLoading = false;

            var message = chromeRunning ? "The Shared User Data Directory of Chrome is already being used by the Windows Service. Please wait some time to avoid concurrent access." : "Successfully launched Chrome with URL: " + this.PluginUrl;
            ShowMessage(message, chromeRunning ? "Warning" : "Success");       
        }

        /// <summary>
        /// Runs the plugin once in troubleshooting mode for PluginKey. The troubleshoot service
        /// supplies the plugin instance and credential id, Chrome ports are validated the same way
        /// as in Relogin, and then one of three paths runs, chosen by the plugin's capabilities and
        /// CredentialStoreRequire.
        /// </summary>
        [RelayCommand]
        private async Task TroubleshootAsync()
        {
            if (string.IsNullOrEmpty(this.PluginKey))
            {
                ShowMessage("Plugin key is missing.", "Error", true);
                return;
            }

            try
            {
                ShowLoading();

               
                var credentialsConvertedDto = await _troubleshootService.TroubleshootAsync(this.PluginKey);

                // Both the DTO and its Plugin are required. The early return still passes through
                // finally, so the loading state is cleared.
                if (credentialsConvertedDto== null || credentialsConvertedDto.Plugin == null)
                {
                    ShowMessage("Plugin or credentials converted data is missing.", "Error", true);
                    return;
                }
                var validationResult = await _mediator.Send(new ValidateChromePortsRequest());
            
                // Handle cancellation - stop troubleshooting silently
                if (validationResult.WasCancelled)
                {
                    _logger?.LogInformation("User cancelled Chrome port validation during troubleshooting");
                    return;
                }
            
                if (!validationResult.CanProceed)
                {
                    if (!string.IsNullOrEmpty(validationResult.ErrorMessage))
                    {
                        ShowMessage(validationResult.ErrorMessage, "Error", true);
                    }
                    return;
                }

                bool result = false;
                var errorMessage = string.Empty;

                var pluginInstance = credentialsConvertedDto.Plugin;
                // The debug flag is read from the receiver service before any plugin call, so
                // every path below runs with it.
                pluginInstance.EnableDebug = await _receiverService.GetChromeDebug();

                // Custom-analysis plugins receive the whitelisted tenant ids and report success
                // through queryResult. They get the stored credentials only when they use external
                // user data and a credential store is required; otherwise they get empty strings.
                if (pluginInstance.IsCustomAnalysisDataAsync())
                {
                    var whiteListedTenants = await GetWhiteListedTenants(credentialsConvertedDto.CredentialId);
                    if (pluginInstance.IsExternalUserDataApplicable() && CredentialStoreRequire)
                    {
                        CustomAnalysisResult queryResult;
                        // Stored credentials are loaded only when UserName is empty, so values
                        // already entered in the edit panel take priority over the stored record.
                        if (string.IsNullOrEmpty(UserName))
                        {
                            var protectCredentialFromDB =
                                await _credentialService.GetProtectCredentialDataPlugin(PluginKey);
                            if (protectCredentialFromDB != null)
                            {
                                UserName = protectCredentialFromDB.UserName;

                                ClientSecret = string.IsNullOrEmpty(protectCredentialFromDB.Password)
                                    ? string.Empty
                                    : Encryption.SafeDecrypt(protectCredentialFromDB.Password);
                                ID = protectCredentialFromDB.Id;
                                AccountUrl = protectCredentialFromDB.AccountUrl;
                            }
                        }
                        queryResult = await pluginInstance.GetCustomAnalysisDataAsync(true, UserName, ClientSecret, SSOData, whiteListedTenants);

                        result = queryResult.IsSuccessful;
                        errorMessage = queryResult.Result;
                    }
                    else
                    {
                        var queryResult = await pluginInstance.GetCustomAnalysisDataAsync(true, "", "", SSOData, whiteListedTenants);
                        result = queryResult.IsSuccessful;
                        errorMessage = queryResult.Result;
                    }
                }
                else if (pluginInstance.IsExternalUserDataApplicable() && CredentialStoreRequire)
                {
                    // Feature-based plugins that use external user data get the credentials,
                    // loaded the same way, plus AccountUrl or an empty string.
                    if (string.IsNullOrEmpty(UserName))
                    {

                        var protectCredentialFromDB = await _credentialService.GetProtectCredentialDataPlugin(PluginKey);
                        if (protectCredentialFromDB != null)
                        {
                            UserName = protectCredentialFromDB.UserName;

                            ClientSecret = string.IsNullOrEmpty(protectCredentialFromDB.Password)
                                ? string.Empty
                                : Encryption.SafeDecrypt(protectCredentialFromDB.Password);
                            ID = protectCredentialFromDB.Id;
                            AccountUrl = protectCredentialFromDB.AccountUrl;
                        }
                    }
                    if (!string.IsNullOrEmpty(AccountUrl))
                    {
                        await pluginInstance.GetFeaturesAsync(true, UserName, ClientSecret, AccountUrl);
                    }
                    else
                    {
                        await pluginInstance.GetFeaturesAsync(true, UserName, ClientSecret, "");

                    }
                    // GetFeaturesAsync reports no status here, so these paths count as success
                    // unless it throws, and a throw lands in the catch block.
                    result = true;
                }
                else
                {
                    // Plugins that need no credentials run with an empty user, secret and URL.
                    await pluginInstance.GetFeaturesAsync(true, "", "", "");
                    result = true;
                }

                if (result)
                {
                    ShowMessage("Troubleshooting completed for " + PluginName + ".", "Success");
                }
                else
                {
                    ShowMessage("Error troubleshooting " + PluginName +": "+ errorMessage, "Error", true);
                }
                
            }
            catch (Exception ex)
            {
                ShowMessage("Error troubleshooting " + PluginName + ": " + ex.Message, "Error", true);
            }
            finally
            {
                HideLoading();
            }
        }

        /// <summary>
        /// Opens the whitelist editor for this credential as a modal window owned by the main
        /// window. ShowDialog blocks until the dialog closes, so the loading state lasts for the
        /// dialog's lifetime, and finally clears it even if the dialog throws.
        /// </summary>
        [RelayCommand]
        private void EditWhiteList()
        {
            try
            {
                ShowLoading();
                var dialog = new EditWhiteListDialogView(CredentialId)
                {
                    Owner = Application.Current?.MainWindow
                };
                dialog.ShowDialog();
            }
            finally
            {
                HideLoading();
            }
        }

        /// <summary>
        /// Subscribes OnStatusReceived for this credential every PollIntervalInSeconds;
        /// StopStatusPolling uses the same key.
        /// </summary>
        private void StartStatusPolling()
        {
            _pollingService.Subscribe(CredentialId.ToString(), PollIntervalInSeconds, OnStatusReceived);
        }

        /// <summary>
        /// Public so the owner can stop the updates; Dispose calls it as well.
        /// </summary>
        public void StopStatusPolling()
        {
            _pollingService.Unsubscribe(CredentialId.ToString());
        }
        
        /// <summary>
        /// Runs through Dispatcher.InvokeAsync so the properties change on the UI thread whatever
        /// thread delivers the callback; with no Application.Current the update is dropped. A new
        /// ScanStatus is built from the DTO, and then the dependent texts and icons are recomputed
        /// from it.
        /// </summary>
        private  void OnStatusReceived(ScanStatusDto statusDto)
        {
            Application.Current?.Dispatcher.InvokeAsync(() =>
            {
              Status = new ScanStatus
                {
                    Status = statusDto.Status,
                    Message = statusDto.Message,
                    LastUpdate = statusDto.LastUpdate
                };

                // Update UI-related properties if needed
                LastSyncData = Status.LastUpdate.ToString("U");
                IconPath = GetIconPath();
                ServiceIconPath = GetServiceIconPath();
                SyncStatusMessage = GetSyncStatusMessage();
                MessageData = GetStatusMessage();
            });
        }
        /// <summary>
        /// The generated setter calls this only when the value actually changes. The save runs on
        /// the thread pool and is not awaited, so its outcome comes back only through ShowMessage
        /// and the field rollback in UpdateLacAsync.
        /// </summary>
        async partial void OnLacEnabledChanged(bool value)
        {
            if (!_isInitialized) return;
            _= Task.Run(async () => await UpdateLacAsync(value));

        }
        /// <summary>
        /// Same pattern for local storage; the state text and the save are handled together by
        /// UpdateLocalStorageAndSetTextAsync.
        /// </summary>
        async partial void OnLocalStorageEnabledChanged(bool value)
        {
            if (!_isInitialized) return;
            _= Task.Run(async () => await UpdateLocalStorageAndSetTextAsync(value));
        }

        /// <summary>
        /// Calls Release or Pause through ToggleConnectionState, off the UI thread.
        /// </summary>
        async partial void OnIsReleaseChanged(bool value)
        {
            if (!_isInitialized) return;
            _= Task.Run(async () => await ToggleConnectionState(value));
        }

        /// <summary>
        /// Each of the three sample rate hooks starts its own save. Changing two settings, for
        /// example the rate and then the daily time, sends two updates, and each carries all
        /// current values.
        /// </summary>
        async partial void OnSelectedSampleRateChanged(SampleRate value)
        {
            if (!_isInitialized) return;
            _= Task.Run(async () => await UpdateSampleRateOptionsAsync());
        }

        async partial void OnDailyExecutionTimeChanged(TimeOnly value)
        {
            if (!_isInitialized) return;
            _= Task.Run(async () => await UpdateSampleRateOptionsAsync());
        }

        async partial void OnHourlyIntervalMinutesChanged(int value)
        {
            if (!_isInitialized) return;
            _= Task.Run(async () => await UpdateSampleRateOptionsAsync());
        }

        /// <summary>
        /// SSOData is updated at once on the calling thread, and then the stored record is updated
        /// in the background.
        /// </summary>
        async partial void OnSelectedSSOTypeChanged(SSODataType? value)
        {
            if (!_isInitialized || value == null) 
                return;
            
            SSOData = value.Value;
            _ = Task.Run(async () => await UpdateSSODataAsync(value.Value));
        }
        /// <summary>
        /// Reads the stored record and copies its other fields into the update. IsRelease and
        /// LacEnabled come from this view model, and LocalStorageEnabled is set to value.
        /// </summary>
        private async Task UpdateLocalStorageAsync(bool value)
        {
            try
            {
                ShowLoading();
                var credentialDataFromDB = await _credentialService.GetByIdCredentialData(CredentialId);
                var result = await _credentialService.UpdateCredentialsData(this.CredentialId,
                    new CredentialsDto()
                    {
                        IsRelease = IsRelease,
                        LACEnabled = LacEnabled,
                        LocalStorageEnabled = value,
                        SampleRateOptions = credentialDataFromDB.SampleRateOptions,
                        Description = credentialDataFromDB.Description,
                        PluginType = credentialDataFromDB.PluginType,
                        Credentials = credentialDataFromDB.Credentials,
                        IsEnabled = credentialDataFromDB.IsEnabled,
                        sso = credentialDataFromDB.sso,
                    });

                HideLoading();

                if (string.IsNullOrEmpty(result) || result.Contains("Success"))
                {
                    // When this runs from the hook, the property already holds value, so the
                    // setter changes nothing and the hook does not fire again.
                    LocalStorageEnabled = value;
                    ShowMessage(
                        $"Local Storage {(LocalStorageEnabled ? "enabled" : "disabled")} successful for {PluginName}.", "Success");
                }
                else
                {
                    // On failure the flag is set back through its field, so
                    // OnLocalStorageEnabledChanged does not run again for it.
                    _localStorageEnabled = !value;
                    // Writing the field skips the generated notification, so the event is raised
                    // by hand to update bindings.
                    OnPropertyChanged(nameof(LocalStorageEnabled));
                    ShowMessage("Local Storage " + (LocalStorageEnabled ? "enabled" : "disabled") + " operation failed: " + result, "Error", true);
                }
            }
            catch (Exception ex)
            {
                HideLoading();
                ShowMessage("Error toggling Local Storage for " + PluginName + ": " + ex.Message, "Error", true);
                _localStorageEnabled = !value;
                OnPropertyChanged(nameof(LocalStorageEnabled));
            }
            // Raised on every path so bindings read the state text again.
            OnPropertyChanged(nameof(IsLocalStorageEnabledStateText));

        }

        /// <summary>
        /// Sets the state text first and then runs the save. Loading is shown both here and inside
        /// UpdateLocalStorageAsync, and this finally block sends the last idle message.
        /// </summary>
        private async Task UpdateLocalStorageAndSetTextAsync(bool value)
        {
            try
            {
                ShowLoading();
                IsLocalStorageEnabledStateText = value ? LocalStorageEnabledFixedText : "Disabled";
                await UpdateLocalStorageAsync(value);    
                OnPropertyChanged(nameof(IsLocalStorageEnabledStateText));
             
            }
            finally
            {
                HideLoading();
            }
        }
        /// <summary>
        /// Follows the same read-copy-update steps as UpdateLocalStorageAsync, with LACEnabled set
        /// to value and LocalStorageEnabled taken from the view model.
        /// </summary>
        private async Task UpdateLacAsync(bool value)
        {
            try
            {
                ShowLoading();
                var credentialDataFromDB = await _credentialService.GetByIdCredentialData(CredentialId);
                var result = await _credentialService.UpdateCredentialsData(this.CredentialId,
                    new CredentialsDto()
                    {
                        IsRelease = IsRelease,
                        LACEnabled = value,
                        LocalStorageEnabled = LocalStorageEnabled,
                        SampleRateOptions = credentialDataFromDB.SampleRateOptions,
                        Description = credentialDataFromDB.Description,
                        PluginType = credentialDataFromDB.PluginType,
                        Credentials = credentialDataFromDB.Credentials,
                        IsEnabled = credentialDataFromDB.IsEnabled,
                        sso = credentialDataFromDB.sso,
                    });

                HideLoading();

                if (string.IsNullOrEmpty(result) || result.Contains("Success"))
                {
                    LacEnabled = value;
                    // IsLacEnabledStateText is computed, so its change is raised by hand.
                    OnPropertyChanged(nameof(IsLacEnabledStateText));
                    ShowMessage(
                        $"LAC {(LacEnabled ? "enabled" : "disabled")} successful for {PluginName}.", "Success");
                }
                else
                {
                    // The rollback is written to the field, so OnLacEnabledChanged does not run
                    // again for it.
                    _lacEnabled = !value;
                    OnPropertyChanged(nameof(LacEnabled));
                    OnPropertyChanged(nameof(ConnectionStateText));
                    ShowMessage("LAC " + (LacEnabled ? "enabled" : "disabled") + " Operation failed: " + result, "Error", true);
                }
            }
            catch (Exception ex)
            {
                HideLoading();
                ShowMessage("Error toggling service " + PluginName + ": " + ex.Message, "Error", true);
                _lacEnabled = !value;
                OnPropertyChanged(nameof(LacEnabled));
                OnPropertyChanged(nameof(ConnectionStateText));
            }
        }
        /// <summary>
        /// Calls Release when isEnabled is true and Pause when it is false, both by PluginKey. On
        /// success it recomputes the texts and icons that depend on IsRelease.
        /// </summary>
        private async Task ToggleConnectionState(bool isEnabled)
        {
            if (string.IsNullOrEmpty(PluginKey))
            {
                ShowMessage("Plugin key is missing.", "Error", true);
                return;
            }

            try
            {
                ShowLoading();

                var result = isEnabled
                    ? await _credentialService.Release(PluginKey)
                    : await _credentialService.Pause(PluginKey);

                HideLoading();

                if (string.IsNullOrEmpty(result) || result.Contains("Success"))
                {
                    // Update local state
                    IsRelease = isEnabled;

                    // Update UI decorative properties
                    IconPath = GetIconPath();
                    ServiceIconPath = GetServiceIconPath();
                    SyncStatusMessage = GetSyncStatusMessage();
                    MessageData = GetStatusMessage();

                    // Update the status display text
                    OnPropertyChanged(nameof(ConnectionStateText));

                    ShowMessage((isEnabled ? "Active" : "Pause") +" successful for " + PluginName + ".", "Success");
                }
                else
                {
                    ShowMessage((isEnabled ? "Active" : "Pause") +" Operation failed: " + result, "Error", true);
                    // The opposite value is written to the field, so OnIsReleaseChanged does not
                    // call Release or Pause for it.
                    _isRelease = !isEnabled;
                    OnPropertyChanged(nameof(IsRelease));
                     
                    
                    OnPropertyChanged(nameof(ConnectionStateText));
                }
            }
            catch (Exception ex)
            {
                HideLoading();
                ShowMessage("Error toggling service " + PluginName + ": " + ex.Message, "Error", true);
                _isRelease = !isEnabled;
                OnPropertyChanged(nameof(IsRelease));
                   
                    
                OnPropertyChanged(nameof(ConnectionStateText));
            }
           
        }
        /// <summary>
        /// Saves SelectedSampleRate, DailyExecutionTime and HourlyIntervalMinutes together.
        /// IsRelease, LacEnabled and LocalStorageEnabled come from the view model and the other
        /// fields from the stored record. When no record is found it only hides the loading state
        /// and shows no message.
        /// </summary>
        private async Task UpdateSampleRateOptionsAsync()
        {
            try
            {
                ShowLoading();
                var credentialDataFromDB = await _credentialService.GetByIdCredentialData(CredentialId);

                var sampleRateOptions = new SampleRateOptions()
                {
                    SampleRate = SelectedSampleRate,
                    DailyExecutionTime = DailyExecutionTime,
                    HourlyIntervalMinutes = HourlyIntervalMinutes
                };
                if (credentialDataFromDB != null)
                {
                    credentialDataFromDB.SampleRateOptions = sampleRateOptions;

                    var result = await _credentialService.UpdateCredentialsData(this.CredentialId,
                        new CredentialsDto()
                        {
                            IsRelease = IsRelease,
                            LACEnabled = LacEnabled,
                            LocalStorageEnabled = LocalStorageEnabled,
                            SampleRateOptions = sampleRateOptions,
                            Description = credentialDataFromDB.Description,
                            PluginType = credentialDataFromDB.PluginType,
                            Credentials = credentialDataFromDB.Credentials,
                            IsEnabled = credentialDataFromDB.IsEnabled,
                            sso = credentialDataFromDB.sso,
                        });

                    HideLoading();

                    if (string.IsNullOrEmpty(result) || result.Contains("Success"))
                    {
                        ShowMessage("Sample rate settings updated successfully for " + PluginName + ".", "Success");
                    }
                    else
                    {
                        ShowMessage("Sample rate settings update failed: " + result, "Error", true);
                    }
                }   
                else
                {
                    HideLoading();
                }
            }
            catch (Exception ex)
            {
                HideLoading();
                ShowMessage("Error updating sample rate settings for " + PluginName + ": " + ex.Message, "Error", true);
            }
        }

        /// <summary>
        /// Shows the custom message box owned by the main window. The saves run on pool threads, so
        /// off the UI thread the call goes through Dispatcher.Invoke, which blocks the caller until
        /// the box is closed. The returned result is not used by any caller here.
        /// </summary>
        private MessageBoxResult ShowMessage(string message, string caption, bool isError = false)
        {
            var icon = isError? CustomMessageBox.MessageBoxIcon.Error: CustomMessageBox.MessageBoxIcon.Information;
            if (Application.Current.Dispatcher.CheckAccess())
            {
                return CustomMessageBox.Show(Application.Current.MainWindow, message, caption, MessageBoxButton.OK, icon);
            }
            return Application.Current.Dispatcher.Invoke(() =>
                CustomMessageBox.Show(Application.Current.MainWindow, message, caption, MessageBoxButton.OK, icon));
        }

        /// <summary>
        /// Changes only the SSO value. Unlike the other saves, IsRelease, LACEnabled and
        /// LocalStorageEnabled are taken from the stored record rather than from this view model.
        /// </summary>
        private async Task UpdateSSODataAsync(string ssoValue)
        {
            try
            {
                ShowLoading();
                var credentialDataFromDB = await _credentialService.GetByIdCredentialData(CredentialId);
                var result = await _credentialService.UpdateCredentialsData(this.CredentialId,
                    new CredentialsDto()
                    {
                        IsRelease = credentialDataFromDB.IsRelease,
                        LACEnabled = credentialDataFromDB.LACEnabled,
                        LocalStorageEnabled = credentialDataFromDB.LocalStorageEnabled,
                        SampleRateOptions = credentialDataFromDB.SampleRateOptions,
                        Description = credentialDataFromDB.Description,
                        PluginType = credentialDataFromDB.PluginType,
                        Credentials = credentialDataFromDB.Credentials,
                        IsEnabled = credentialDataFromDB.IsEnabled,
                        sso = ssoValue // Use the new SSO value
                    });

                HideLoading();

                if (string.IsNullOrEmpty(result) || result.Contains("Success"))
                {
                    ShowMessage("SSO settings updated successfully for " + PluginName + ".", "Success");
                }
                else
                {
                    ShowMessage("SSO settings update failed: " + result, "Error", true);
                }
            }
            catch (Exception ex)
            {
                HideLoading();
                ShowMessage("Error updating SSO settings for " + PluginName + ": " + ex.Message, "Error", true);
                OnPropertyChanged(nameof(ConnectionStateText));
            }
        }
        
        /// <summary>
        /// Returns the whitelisted tenant ids for a credential as a new list. A missing record, or
        /// a null or empty list, gives an empty list, so the result is never null.
        /// </summary>
        private async Task<List<string>?> GetWhiteListedTenants(int credentialId)
        {
           var listedTenantsData = await _listedTenantsService.GetListedTenantsDataByCredentialId(credentialId);
           
           if (listedTenantsData == null)
           {
               return new List<string>();
           }
           else if (listedTenantsData?.WhiteListedTenantData == null || listedTenantsData?.WhiteListedTenantData.Count == 0)
           {
               return (new List<string>());
           }

           return listedTenantsData.WhiteListedTenantData.ToList();
        }
        
        /// <summary>
        /// Broadcasts the busy state to whatever recipients are registered on the default weak
        /// messenger.
        /// </summary>
        private void ShowLoading()
        {
            WeakReferenceMessenger.Default.Send(new LoadingStateMessage(isBusy: true));
        }

        private void HideLoading()
        {
            WeakReferenceMessenger.Default.Send(new LoadingStateMessage(isBusy: false));
        }

        /// <summary>
        /// Asks the recipients registered on the default messenger to reload the services list.
        /// </summary>
        private void RefreshServicesList()
        {
            WeakReferenceMessenger.Default.Send<RefreshServicesMessage>(new RefreshServicesMessage());
        }

        /// <summary>
        /// Ends this credential's status polling subscription.
        /// </summary>
        public void Dispose()
        {
            StopStatusPolling();
        }
    }
}
