/*
 * Backs an integrations screen where each command reads the bound fields, raises IsProcessing
 * around its work, sends a MediatR command or calls a service, and reports the outcome through
 * StatusMessage and a box from ShowMessage. Start, stop, execute and delete by typed name all key
 * on ServiceName, while the Selected variants key on SelectedService.Url. Choosing a list entry
 * copies its Url into ServiceName, so after a selection both paths point at the same service.
 * ExistingServices is rebuilt at construction and after a successful start or delete. A second
 * group of commands checks, installs and reports Playwright prerequisites, mirroring results into
 * PrerequisitesStatus, PrerequisitesReady and InstallationProgress.
 */
using CommunityToolkit.Mvvm.Input;
using CloudBrokerAgentUI.Core.Services.SaaSIntegrationServices;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using MediatR;
using CommunityToolkit.Mvvm.ComponentModel;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using IntegrationRequests = CloudBrokerAgentUI.Core.Services.SaaSIntegrationServices.IntegrationRequests;

namespace CloudBrokerAgentUI.ViewModels
{
    public partial class IntegrationViewModel : BaseViewModel
    {
        private readonly IIntegrationService _integrationService;
        private readonly ILogger<IntegrationViewModel> _logger;
        private readonly IPlaywrightPrerequisiteService _playwrightPrerequisiteService;
        private readonly IMediator _mediator;

        /// <summary>
        /// The toolkit generates a public ServiceName property with change notification; it holds
        /// the typed name or URL that start, stop, execute and delete send, and is overwritten
        /// whenever a non-null list entry is selected.
        /// </summary>
        [ObservableProperty]
        private string _serviceName = string.Empty;

        /// <summary>
        /// One-line status text that each command overwrites when it begins and again on its
        /// outcome, so only the latest command's text is visible.
        /// </summary>
        [ObservableProperty]
        private string _statusMessage = string.Empty;

        /// <summary>
        /// Cleared and refilled in place by RefreshExistingServicesAsync, so the same collection
        /// instance stays bound and its change notifications drive the list.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<IntegrationServiceItemData> _existingServices = new ObservableCollection<IntegrationServiceItemData>();

        /// <summary>
        /// Setting this runs OnSelectedServiceChanged; DeleteSelectedServiceAsync sets it back to
        /// null after a successful delete.
        /// </summary>
        [ObservableProperty]
        private IntegrationServiceItemData? _selectedService;

        /// <summary>
        /// Shared busy flag raised inside each command's try and lowered in its finally; no command
        /// reads it before starting. Because start and delete await RefreshExistingServicesAsync,
        /// the refresh's own finally lowers it before the outer command's finally runs.
        /// </summary>
        [ObservableProperty]
        private bool _isProcessing;

        /// <summary>
        /// Raised when a start is attempted and lowered when that start fails or throws or when a
        /// stop succeeds; a failed or throwing stop leaves it as it was.
        /// </summary>
        [ObservableProperty]
        private bool _isRecording;

        /// <summary>
        /// Width and height as one comma-separated string, sent unparsed with the start command;
        /// the default is 1366 by 768.
        /// </summary>
        [ObservableProperty]
        private string _viewportSize = "1366,768";

        /// <summary>
        /// True only when the last check reported ready or installed, compared without regard to
        /// case; set false when the check returns null or throws.
        /// </summary>
        [ObservableProperty]
        private bool _prerequisitesReady;

        /// <summary>
        /// Raw overall status text from the last check, or unknown when the check returned null and
        /// error when it threw.
        /// </summary>
        [ObservableProperty]
        private string _prerequisitesStatus = "unknown";

        /// <summary>
        /// Raised just before an install call and lowered in that command's finally.
        /// </summary>
        [ObservableProperty]
        private bool _isInstallingPrerequisites;

        /// <summary>
        /// Latest component message from install progress reports or from
        /// GetInstallationStatusAsync; set to a failure text when an install call throws.
        /// </summary>
        [ObservableProperty]
        private string _installationProgress = string.Empty;

        /// <summary>
        /// The first list load runs on a thread-pool task that is not awaited, so construction
        /// returns before ExistingServices is filled, and errors from that load are caught inside
        /// RefreshExistingServicesAsync.
        /// </summary>
        public IntegrationViewModel(
            IIntegrationService integrationService,
            ILogger<IntegrationViewModel> logger,
            IPlaywrightPrerequisiteService playwrightPrerequisiteService, IMediator mediator)
        {
            _integrationService = integrationService ?? throw new ArgumentNullException(nameof(integrationService));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            // Unlike the two fields above, the prerequisite service and mediator are stored
            // without a null check.
            _playwrightPrerequisiteService = playwrightPrerequisiteService;
            _mediator = mediator;

            // Initialize existing services
            _ = Task.Run(async () => await RefreshExistingServicesAsync());
        }

        /// <summary>
        /// Change hook generated for SelectedService. A null value, as set after a selected delete,
        /// leaves ServiceName and StatusMessage untouched; a non-null entry copies its Url, not its
        /// Name, into ServiceName so the typed-name commands act on that entry.
        /// </summary>
        partial void OnSelectedServiceChanged(IntegrationServiceItemData? value)
        {
            if (value != null)
            {
                StatusMessage = $"Selected service: {value.Name} ({value.Url})";
                // Update the ServiceName field to show the selected URL
                ServiceName = value.Url;
            }
        }

        /// <summary>
        /// Exposed by the toolkit as StartIntegrationProcessCommand. Sends ServiceName and
        /// ViewportSize through the mediator and reads a bool reply; only a true reply keeps
        /// IsRecording raised and reloads the list.
        /// </summary>
        [RelayCommand]
        private async Task StartIntegrationProcessAsync()
        {
            // Whitespace-only input counts as empty, and the method returns before any busy or
            // recording flag changes.
            if (string.IsNullOrWhiteSpace(ServiceName))
            {
                StatusMessage = "Please enter a service name or URL";
                ShowMessage("Please enter a service name or URL", "Missing Information", true);
                return;
            }

            try
            {
                IsProcessing = true;
                // Recording is marked before the send so the state shows while the start is
                // pending; both failure paths below lower it again.
                IsRecording = true;
                StatusMessage = $"Starting integration process for: {ServiceName}";

                var result = await _mediator.Send(
                    new IntegrationRequests.Commands.StartIntegrationProcessCommand(ServiceName, ViewportSize));

                if (result)
                {
                    // StatusMessage is not set here; the refresh that follows replaces the
                    // starting text with the found count, for example Found 3 existing
                    // integrations.
                    ShowMessage("Integration Started successfully", $"Integration Started", false);

                    // Refresh the services list
                    await RefreshExistingServicesAsync();
                }
                else
                {
                    ShowMessage("Integration Failed", "Error", true);
                    IsRecording = false;
                }
            }
            catch (Exception ex)
            {
                StatusMessage = $"Error during integration start: {ex.Message}";
                ShowMessage($"Error during integration start: {ex.Message}", "Error", true);
                _logger.LogError(ex, "Error in StartIntegrationProcessAsync");
                IsRecording = false;
            }
            finally
            {
                IsProcessing = false;
            }
        }

        /// <summary>
        /// Sends a stop for ServiceName with its second argument fixed at true and reads a bool
        /// reply. Unlike start, it does not reload the list.
        /// </summary>
        [RelayCommand]
        private async Task StopIntegrationProcessAsync()
        {
            if (string.IsNullOrWhiteSpace(ServiceName))
            {
                StatusMessage = "Please enter a service name or URL";
                ShowMessage("Please enter a service name or URL", "Missing Information", true);
                return;
            }

            try
            {
                IsProcessing = true;
                StatusMessage = $"Stopping integration process for: {ServiceName}";

                var result = await _mediator.Send(new IntegrationRequests.Commands.StopIntegrationProcessCommand(ServiceName, true));

                if (result)
                {
                    StatusMessage = "Integration stopped successfully";
                    ShowMessage("Integration stopped successfully", "Success", false);

                    // Recording is lowered only on this success path, so a false reply or an
                    // exception leaves IsRecording raised.
                    IsRecording = false;
                }
                else
                {
                    StatusMessage = "Failed to stop integration";
                    ShowMessage("Failed to stop integration", "Error", true);
                }
            }
            catch (Exception ex)
            {
                StatusMessage = $"Error stopping integration process: {ex.Message}";
                ShowMessage($"Error stopping integration process: {ex.Message}", "Error", true);
                _logger.LogError(ex, "Error in StopIntegrationProcessAsync");
            }
            finally
            {
                IsProcessing = false;
            }
        }

        /// <summary>
        /// The reply here carries Succeeded and Message rather than a bool; Message is the box text
        /// in both outcomes, and StatusMessage keeps the executing text unless an exception occurs.
        /// </summary>
        [RelayCommand]
        private async Task ExecuteIntegrationAsync()
        {
            if (string.IsNullOrWhiteSpace(ServiceName))
            {
                StatusMessage = "Please enter a service name or URL";
                ShowMessage("Please enter a service name or URL", "Missing Information", true);
                return;
            }

            try
            {
                IsProcessing = true;
                StatusMessage = $"Executing integration for: {ServiceName}";

                // The list is not reloaded after an execute, in either outcome.
                var result = await _mediator.Send(new IntegrationRequests.Commands.ExecuteIntegrationProcessCommand(ServiceName));

                if (result.Succeeded)
                {
                    ShowMessage(result.Message, "Success", false);
                }
                else
                {
                    ShowMessage(result.Message, "Error", true);
                }
            }
            catch (Exception ex)
            {
                StatusMessage = $"Error during integration execution: {ex.Message}";
                ShowMessage($"Error during integration execution: {ex.Message}", "Error", true);
                _logger.LogError(ex, "Error in ExecuteIntegrationAsync");
            }
            finally
            {
                IsProcessing = false;
            }
        }

        /// <summary>
        /// Same flow as ExecuteIntegrationAsync but keyed on SelectedService.Url, so an entry whose
        /// Url is empty is rejected like no selection at all.
        /// </summary>
        [RelayCommand]
        private async Task ExecuteSelectedServiceAsync()
        {
            if (SelectedService == null || string.IsNullOrWhiteSpace(SelectedService.Url))
            {
                StatusMessage = "Please select a service from the list";
                ShowMessage("Please select a service from the list", "Missing Selection", true);
                return;
            }

            try
            {
                IsProcessing = true;
                StatusMessage = $"Executing selected service: {SelectedService.Url}";

                // Execute integration directly for the selected service
                var result = await _mediator.Send(new IntegrationRequests.Commands.ExecuteIntegrationProcessCommand(SelectedService.Url));

                if (result.Succeeded)
                {
                    ShowMessage(result.Message, "Success", false);
                }
                else
                {
                    ShowMessage(result.Message, "Error", true);
                }
            }
            catch (Exception ex)
            {
                StatusMessage = $"Error executing selected service: {ex.Message}";
                ShowMessage($"Error executing selected service: {ex.Message}", "Error", true);
                _logger.LogError(ex, "Error in ExecuteSelectedServiceAsync");
            }
            finally
            {
                IsProcessing = false;
            }
        }

        /// <summary>
        /// Deletes by ServiceName after a confirmation box owned by the main window; the box is
        /// shown before the try, so an error from showing it is not caught here.
        /// </summary>
        [RelayCommand]
        private async Task DeleteIntegrationAsync()
        {
            if (string.IsNullOrWhiteSpace(ServiceName))
            {
                StatusMessage = "Please enter a service name or URL";
                ShowMessage("Please enter a service name or URL", "Missing Information", true);
                return;
            }

            // Confirmar eliminación
            var confirmResult = Views.CustomMessageBox.Show(System.Windows.Application.Current.MainWindow, $"Are you sure you want to delete the integration for '{ServiceName}'? This action cannot be undone.", "Confirm Deletion",
                System.Windows.MessageBoxButton.OKCancel, Views.CustomMessageBox.MessageBoxIcon.Information);
            // Any result other than OK returns before IsProcessing or StatusMessage changes.
            if (confirmResult != System.Windows.MessageBoxResult.OK)
                return;

            try
            {
                IsProcessing = true;
                StatusMessage = $"Deleting integration for: {ServiceName}";

                var result = await _mediator.Send(
                    new IntegrationRequests.Commands.DeleteIntegrationCommand(ServiceName));

                // On success the list is reloaded before ServiceName is cleared, so the reload's
                // found-count text is then replaced with nothing but remains overwritten by the
                // success text only until the refresh runs.
                if (result)
                {
                    StatusMessage = "Integration deleted successfully";
                    ShowMessage("Integration deleted successfully", "Success", false);

                    // Refresh the services list
                    await RefreshExistingServicesAsync();

                    // Clear the service name field
                    ServiceName = string.Empty;
                }
                else
                {
                    StatusMessage = "Failed to delete integration";
                    ShowMessage("Failed to delete integration", "Error", true);
                }
            }
            catch (Exception ex)
            {
                StatusMessage = $"Error deleting integration: {ex.Message}";
                ShowMessage($"Error deleting integration: {ex.Message}", "Error", true);
                _logger.LogError(ex, "Error in DeleteIntegrationAsync");
            }
            finally
            {
                IsProcessing = false;
            }
        }

        /// <summary>
        /// Deletes by SelectedService.Url; the confirmation text shows both Name and Url so the
        /// user sees which entry will go.
        /// </summary>
        [RelayCommand]
        private async Task DeleteSelectedServiceAsync()
        {
            if (SelectedService == null || string.IsNullOrWhiteSpace(SelectedService.Url))
            {
                StatusMessage = "Please select a service from the list";
                ShowMessage("Please select a service from the list", "Missing Selection", true);
                return;
            }

            // Confirmar eliminación
            var confirmResult = Views.CustomMessageBox.Show(System.Windows.Application.Current.MainWindow, $"Are you sure you want to delete the integration for '{SelectedService.Name}' ({SelectedService.Url})? This action cannot be undone." ,"Confirm Deletion",
                System.Windows.MessageBoxButton.OKCancel, Views.CustomMessageBox.MessageBoxIcon.Information);
            // Any result other than OK returns with the selection and all flags unchanged.
            if (confirmResult != System.Windows.MessageBoxResult.OK)
                return;

            try
            {
                IsProcessing = true;
                StatusMessage = $"Deleting selected service: {SelectedService.Url}";

                // Eliminar usando la URL del servicio seleccionado
                var result = await _mediator.Send(
                    new IntegrationRequests.Commands.DeleteIntegrationCommand(SelectedService.Url));

                // After success the list is reloaded and the selection cleared; the change hook
                // ignores null, so ServiceName still holds the deleted entry's Url.
                if (result)
                {
                    StatusMessage = "Selected service deleted successfully";
                    ShowMessage("Selected service deleted successfully", "Success", false);

                    // Refresh the services list
                    await RefreshExistingServicesAsync();

                    // Clear the selected service
                    SelectedService = null;
                }
                else
                {
                    StatusMessage = "Failed to delete selected service";
                    ShowMessage("Failed to delete selected service", "Error", true);
                }
            }
            catch (Exception ex)
            {
                StatusMessage = $"Error deleting selected service: {ex.Message}";
                ShowMessage($"Error deleting selected service: {ex.Message}", "Error", true);
                _logger.LogError(ex, "Error in DeleteSelectedServiceAsync");
            }
            finally
            {
                IsProcessing = false;
            }
        }

        /// <summary>
        /// Runs from the constructor, from start and delete on success, and as its own command.
        /// Maps each integration to a list item, replacing a null Name with Unknown and a null Url
        /// with an empty string.
        /// </summary>
        [RelayCommand]
        private async Task RefreshExistingServicesAsync()
        {
            try
            {
                IsProcessing = true;
                StatusMessage = "Refreshing existing services...";

                var integrations = await _integrationService.GetIntegrations();
                
                // The clear happens after the fetch returns, so a failed fetch keeps the old
                // entries; an error while adding leaves the list partly filled, since the catch
                // does not restore it.
                ExistingServices.Clear();
                foreach (var integration in integrations)
                {
                    ExistingServices.Add(new IntegrationServiceItemData
                    {
                        Name = integration.Name ?? "Unknown",
                        Url = integration.Url ?? string.Empty
                    });
                }

                StatusMessage = $"Found {ExistingServices.Count} existing integrations";
            }
            catch (Exception ex)
            {
                StatusMessage = $"Error refreshing services: {ex.Message}";
                ShowMessage($"Error refreshing services: {ex.Message}", "Error", true);
                _logger.LogError(ex, "Error in RefreshExistingServicesAsync");
            }
            finally
            {
                IsProcessing = false;
            }
        }

        /// <summary>
        /// Queries the prerequisite service once and shows a summary. A null reply resets to
        /// unknown and not ready; an exception sets error and not ready.
        /// </summary>
        [RelayCommand]
        private async Task CheckPrerequisitesStatusAsync()
        {
            try
            {
                IsProcessing = true;
                StatusMessage = "Checking prerequisites status...";

                var status = await _playwrightPrerequisiteService.CheckPrerequisitesAsync();
                
                if (status != null)
                {
                    PrerequisitesStatus = status.OverallStatus;
                    // For example an overall status of Installed gives true, while any text other
                    // than ready or installed gives false.
                    PrerequisitesReady = status.OverallStatus.Equals("ready", StringComparison.OrdinalIgnoreCase) || status.OverallStatus.Equals("installed", StringComparison.OrdinalIgnoreCase);
                    StatusMessage = $"Prerequisites status: {status.OverallStatus}";
                    
                    // También mostrar detalles si es necesario
                    var details = string.Join(", ", status.Components.Select(c => $"{c.Key}: {c.Value.Status}"));
                    // Components are listed as key: status pairs joined by commas, so two
                    // components give two pairs separated by a comma and space.
                    ShowMessage($"Prerequisites Status: {status.OverallStatus}\n\nComponents:\n{details}", "Prerequisites Status", false);
                }
                else
                {
                    PrerequisitesReady = false;
                    PrerequisitesStatus = "unknown";
                    StatusMessage = "Unable to check prerequisites status";
                    ShowMessage("Unable to check prerequisites status", "Error", true);
                }
            }
            catch (Exception ex)
            {
                StatusMessage = $"Error checking prerequisites: {ex.Message}";
                ShowMessage($"Error checking prerequisites: {ex.Message}", "Error", true);
                _logger.LogError(ex, "Error in CheckPrerequisitesStatusAsync");
                PrerequisitesReady = false;
                PrerequisitesStatus = "error";
            }
            finally
            {
                IsProcessing = false;
            }
        }

        /// <summary>
        /// Starts a normal install, passing false as the first argument together with a progress
        /// callback, then shows an in-process notice.
        /// </summary>
        [RelayCommand]
        private async Task InstallPrerequisitesAsync()
        {
            try
            {
                IsProcessing = true;
                IsInstallingPrerequisites = true;
                StatusMessage = "Installing prerequisites...";
                InstallationProgress = "Starting installation...";

                // Progress<T> captures the synchronization context current when it is created, so
                // when this command runs on the UI thread each report updates the bound properties
                // there.
                var progress = new Progress<InstallationStatus>(status =>
                {
                    // Shows the Message of the last value yielded from Components, falling back to
                    // Installing... when there are no components or that message is null.
                    InstallationProgress = status.Components.Any() 
                        ? status.Components.Values.LastOrDefault()?.Message ?? "Installing..." 
                        : "Installing...";
                    StatusMessage = $"Installing prerequisites: {status.OverallStatus}";
                });

                // The call's returned task is not awaited, so the notice below and the finally
                // block follow as soon as the call returns.
                _playwrightPrerequisiteService.InstallPrerequisitesAsync(false, progress);

                ShowMessage("Installation Status", "Installation In Process", false);
            }
            catch (Exception ex)
            {
                StatusMessage = $"Error installing prerequisites: {ex.Message}";
                InstallationProgress = "Installation failed with error";
                ShowMessage($"Error installing prerequisites: {ex.Message}", "Error", true);
                _logger.LogError(ex, "Error in InstallPrerequisitesAsync");
            }
            finally
            {
                IsProcessing = false;
                IsInstallingPrerequisites = false;
            }
        }

        /// <summary>
        /// Same flow as InstallPrerequisitesAsync but passes true as the first argument and first
        /// asks for OK; any other answer returns before a flag changes.
        /// </summary>
        [RelayCommand]
        private async Task ForceInstallPrerequisitesAsync()
        {
            var result = Views.CustomMessageBox.Show(System.Windows.Application.Current.MainWindow, "Are you sure you want to force reinstall prerequisites? This will overwrite existing installations.", "Confirm Force Installation",
                System.Windows.MessageBoxButton.OKCancel, Views.CustomMessageBox.MessageBoxIcon.Information);
            if (result != System.Windows.MessageBoxResult.OK)
                return;

            try
            {
                IsProcessing = true;
                IsInstallingPrerequisites = true;
                StatusMessage = "Force installing prerequisites...";
                InstallationProgress = "Starting force installation...";

                var progress = new Progress<InstallationStatus>(status =>
                {
                    // Same fallback as the normal install: last component message, or
                    // Installing... when there is none.
                    InstallationProgress = status.Components.Any() 
                        ? status.Components.Values.LastOrDefault()?.Message ?? "Installing..." 
                        : "Installing...";
                    StatusMessage = $"Force installing prerequisites: {status.OverallStatus}";
                });

                _playwrightPrerequisiteService.InstallPrerequisitesAsync(true, progress);

                ShowMessage("Installation in Progress", "Installation Success", false);
            }
            catch (Exception ex)
            {
                StatusMessage = $"Error force installing prerequisites: {ex.Message}";
                InstallationProgress = "Force installation failed with error";
                ShowMessage($"Error force installing prerequisites: {ex.Message}", "Error", true);
                _logger.LogError(ex, "Error in ForceInstallPrerequisitesAsync");
            }
            finally
            {
                IsProcessing = false;
                IsInstallingPrerequisites = false;
            }
        }

        /// <summary>
        /// Reads the stored installation status once, copies the last component message into
        /// InstallationProgress and shows it with the overall status.
        /// </summary>
        [RelayCommand]
        private async Task GetInstallationStatusAsync()
        {
            try
            {
                IsProcessing = true;
                StatusMessage = "Getting installation status...";

                var status = await _playwrightPrerequisiteService.GetInstallationStatusAsync();
                
                // With no components, or a null message on the last one, the fixed no-status text
                // is used for both InstallationProgress and the box.
                var details = status.Components.Any() 
                    ? status.Components.Values.LastOrDefault()?.Message ?? "No installation status available" 
                    : "No installation status available";
                    
                InstallationProgress = details;
                StatusMessage = $"Installation status: {status.OverallStatus}";
                
                ShowMessage($"Installation Status: {status.OverallStatus}\n{details}", "Installation Status", false);
            }
            catch (Exception ex)
            {
                // On an error InstallationProgress keeps its earlier text; only StatusMessage and
                // the box report the failure.
                StatusMessage = $"Error getting installation status: {ex.Message}";
                ShowMessage($"Error getting installation status: {ex.Message}", "Error", true);
                _logger.LogError(ex, "Error in GetInstallationStatusAsync");
            }
            finally
            {
                IsProcessing = false;
            }
        }

        /// <summary>
        /// Shows a CustomMessageBox owned by the main window with only an OK button; isError picks
        /// the error icon over the information icon. All callers here discard the returned result.
        /// </summary>
        private System.Windows.MessageBoxResult ShowMessage(string message, string caption, bool isError = false)
        {
            return Views.CustomMessageBox.Show(System.Windows.Application.Current.MainWindow, message, caption,
                System.Windows.MessageBoxButton.OK, isError ? Views.CustomMessageBox.MessageBoxIcon.Error : Views.CustomMessageBox.MessageBoxIcon.Information);
        }
    }
}
