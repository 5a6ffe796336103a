/*
 * Drives a WPF window where the user moves tenant names for one credential between an available
 * list and a whitelist, then saves the whitelist through the service. The constructor starts
 * loading current data. When the service reports synchronization in progress, a background loop
 * re-queries it every 30 seconds until that flag clears or Close cancels the loop.
 * AvailableTenantDataFiltered is derived from the two source lists and patched in place by
 * RecomputeAvailableFiltered, so bound views keep one instance. IsImportingInProcess is shared
 * state: loading, importing and polling set it, polling runs while it is true, and SaveAsync does
 * nothing while it is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using CloudBrokerAgentUI.Core.Interfaces;

namespace CloudBrokerAgentUI.ViewModels;

public partial class ListedTenantsDataViewModel : BaseViewModel
{
    private readonly ILogger<ListedTenantsDataViewModel> _logger;
    private readonly IListedTenantsService _listedTenantsService;
    /// <summary>
    /// Non-null only while a polling loop may be running. A restart cancels and disposes the old
    /// source before creating a new one.
    /// </summary>
    private CancellationTokenSource? _pollingCancellationTokenSource;
    /// <summary>
    /// The loop waits this long before each query, so the first refresh after polling starts comes
    /// 30 seconds later.
    /// </summary>
    private readonly TimeSpan _pollingInterval = TimeSpan.FromSeconds(30);

    [ObservableProperty] int credentialId;

    /// <summary>
    /// The constructor subscribes to these instances' CollectionChanged events, so the code here
    /// only updates them in place.
    /// </summary>
    [ObservableProperty] ObservableCollection<string> availableTenantData = new();
    [ObservableProperty] ObservableCollection<string> whiteListedTenantData = new();

    [ObservableProperty] string statusMessage = string.Empty;
    [ObservableProperty] bool isImportingInProcess;

    [ObservableProperty] string? selectedAvailableItem;
    /// <summary>
    /// When non-empty, AddSelected uses this and ignores SelectedAvailableItem.
    /// </summary>
    [ObservableProperty] ObservableCollection<string> selectedAvailableItems = new();
    [ObservableProperty] ObservableCollection<string> selectedWhiteListedItems = new();

    [ObservableProperty] bool isOverlayVisible;

    /// <summary>
    /// Only RecomputeAvailableFiltered changes its contents, and the getter exposes the same
    /// instance throughout.
    /// </summary>
    private readonly ObservableCollection<string> _availableTenantDataFiltered = new();
    public ObservableCollection<string> AvailableTenantDataFiltered => _availableTenantDataFiltered;

    /// <summary>
    /// Raised by Close after polling has been stopped; nothing in this class closes a window
    /// itself.
    /// </summary>
    public event Action? RequestClose;

    public ListedTenantsDataViewModel(ILogger<ListedTenantsDataViewModel> logger, IListedTenantsService listedTenantsService, int credentialId)
    {
        _logger = logger;
        _listedTenantsService = listedTenantsService;
        CredentialId = credentialId;

        // keep filtered collection in sync
        AvailableTenantData.CollectionChanged += (_, __) => RecomputeAvailableFiltered();
        WhiteListedTenantData.CollectionChanged += (_, __) => RecomputeAvailableFiltered();

        // Set before loading so SaveAsync stays blocked until InitializeAsync sets the real value
        // from the service data.
        IsImportingInProcess = true;
        // Not awaited: the constructor returns at the first await and the rest continues later;
        // InitializeAsync catches its own exceptions.
        InitializeAsync();
    }

    private void RecomputeAvailableFiltered()
    {
        var whiteSet = new HashSet<string>(WhiteListedTenantData);

        // Keeps AvailableTenantData order and any duplicates in it.
        var desired = AvailableTenantData
            .Where(x => !whiteSet.Contains(x))
            .ToList();

        // Walks backwards so RemoveAt does not shift unvisited indices. Example: filtered [a,b,c]
        // with desired [a,c] checks index 2, then removes b at index 1.
        for (int i = _availableTenantDataFiltered.Count - 1; i >= 0; i--)
        {
            if (!desired.Contains(_availableTenantDataFiltered[i]))
                _availableTenantDataFiltered.RemoveAt(i);
        }
        // The Where is evaluated lazily while adding, so a duplicate in desired is already present
        // after its first Add and is added only once. Missing items are appended at the end and
        // existing ones never move, so order can differ from AvailableTenantData. Example:
        // filtered [c,a] with desired [a,c,d] gives [c,a,d].
        foreach (var item in desired.Where(item => !_availableTenantDataFiltered.Contains(item)))
        {
            _availableTenantDataFiltered.Add(item);
        }

        // Because this runs on every single Add or Remove, the selection is cleared as soon as the
        // selected item lands on the whitelist; the multi-selection is cleared along with it.
        if (SelectedAvailableItem != null && whiteSet.Contains(SelectedAvailableItem))
        {
            SelectedAvailableItem = null;
            SelectedAvailableItems.Clear();
        }
    }

    [RelayCommand]
    public async Task ImportDataAsync()
    {
        _logger.LogInformation("Starting import data process for CredentialId: {CredentialId}", CredentialId);

        try
        {
            await TryShowOverlayAsync();

            StatusMessage = "Importing data...";
            var importResult = await _listedTenantsService.ImportListedTenantsDataByCredentialId(CredentialId);

            // A null result ends the import with IsImportingInProcess false, which re-enables
            // SaveAsync; the finally block still hides the overlay.
            if (importResult == null)
            {
                _logger.LogWarning("No data returned from import for CredentialId: {CredentialId}", CredentialId);
                StatusMessage = "Nothing to import.";
                IsImportingInProcess = false;
                return;
            }

            _logger.LogInformation("Import data received. IsSynchronizationInProcess: {IsSynchronizationInProcess}, AvailableItems: {AvailableItemsCount}",
                importResult.IsSynchronizationInProcess, importResult.AvailableTenantData?.Count ?? 0);

            // This flag decides below whether polling starts.
            IsImportingInProcess = importResult.IsSynchronizationInProcess;

            // availableSet is extended as items are added, so repeats inside the import are added
            // once. Example: import [x, x, " ", y] with y whitelisted adds only x and logs 1.
            var whiteSet = new HashSet<string>(WhiteListedTenantData);
            var availableSet = new HashSet<string>(AvailableTenantData);

            int newItemsCount = 0;
            foreach (var s in (importResult.AvailableTenantData ?? new List<string>()).Where(s => !string.IsNullOrWhiteSpace(s)))
            {
                if (!whiteSet.Contains(s) && !availableSet.Contains(s))
                {
                    // Each Add already triggers RecomputeAvailableFiltered through the
                    // CollectionChanged handler. Importing only adds; it never removes existing
                    // available or whitelisted items.
                    AvailableTenantData.Add(s);
                    availableSet.Add(s);
                    newItemsCount++;
                }
            }

            _logger.LogInformation("Added {NewItemsCount} new items to available tenant data", newItemsCount);
            RecomputeAvailableFiltered();

            StatusMessage = "Data imported.";

            // Polling later replaces both lists with the service's contents once the status flag
            // changes.
            if (IsImportingInProcess)
            {
                _logger.LogInformation("Starting polling for import status");
                StartPollingImportStatus();
            }
            else
            {
                _logger.LogInformation("Import completed immediately, no polling needed");
            }
        }
        catch (Exception ex)
        {
            // IsImportingInProcess keeps whatever value it had when the exception was thrown.
            _logger.LogError(ex, "Import failed for CredentialId: {CredentialId}", CredentialId);
            StatusMessage = $"Import failed: {ex.Message}";
        }
        finally
        {
            await TryHideOverlayAsync();
        }
    }

    [RelayCommand]
    public void AddSelected()
    {
        if (SelectedAvailableItems is { Count: > 0 })
        {
            int addedCount = 0;
            // ToArray takes a snapshot first. Each whitelist Add can run
            // RecomputeAvailableFiltered, which may clear SelectedAvailableItems while the loop is
            // still going.
            foreach (var item in SelectedAvailableItems.Where(s => !string.IsNullOrWhiteSpace(s)).Distinct().ToArray())
            {
                if (!WhiteListedTenantData.Contains(item))
                {
                    WhiteListedTenantData.Add(item);
                    addedCount++;
                }
            }
            _logger.LogDebug("Added {ItemCount} items to whitelist via multi-select", addedCount);
            SelectedAvailableItems.Clear();
            SelectedAvailableItem = null;
            return;
        }

        // The single-selection path runs only when the multi-selection is empty.
        var single = SelectedAvailableItem;
        if (string.IsNullOrWhiteSpace(single))
            return;

        if (!WhiteListedTenantData.Contains(single))
        {
            WhiteListedTenantData.Add(single);
            _logger.LogDebug("Added single item '{Item}' to whitelist", single);
        }

        SelectedAvailableItem = null;
    }

    [RelayCommand]
    public void RemoveSelected()
    {
        if (SelectedWhiteListedItems is not { Count: > 0 })
            return;

        // Removing an item triggers a recompute. The item reappears in the filtered list only if
        // AvailableTenantData holds it; otherwise it leaves both views.
        var items = SelectedWhiteListedItems.Distinct().ToArray();
        int removedCount = 0;
        foreach (var item in items)
        {
            if (WhiteListedTenantData.Remove(item))
                removedCount++;
        }

        _logger.LogDebug("Removed {RemovedCount} items from whitelist", removedCount);
        SelectedWhiteListedItems.Clear();
    }

    [RelayCommand]
    public async Task SaveAsync()
    {
        // Returns with no status message while a synchronization is reported.
        if (IsImportingInProcess) return;

        _logger.LogInformation("Starting save operation for CredentialId: {CredentialId} with {ItemCount} whitelisted items",
            CredentialId, WhiteListedTenantData.Count);

        bool shouldClose = false;

        try
        {
            // ConfigureAwait(true) keeps the continuations, and the property changes made after
            // them, on the captured context.
            await TryShowOverlayAsync().ConfigureAwait(true);

            StatusMessage = "Saving whitelist...";

            // ToList sends a snapshot of the whitelist rather than the bound collection.
            await _listedTenantsService
                .UpdateListedTenantsDataByCredentialId(CredentialId, WhiteListedTenantData.ToList())
                .ConfigureAwait(true);

            _logger.LogInformation("Successfully saved whitelist for CredentialId: {CredentialId}", CredentialId);
            StatusMessage = "Whitelist saved.";
            // The window closes only in finally, after the overlay is hidden; a failed save keeps
            // it open and shows the error.
            shouldClose = true;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to save whitelist for CredentialId: {CredentialId}", CredentialId);
            StatusMessage = $"Save failed: {ex.Message}";
        }
        finally
        {
            await TryHideOverlayAsync();

            if (shouldClose)
                Close();
        }
    }

    public async Task InitializeAsync()
    {
        _logger.LogInformation("Initializing WhiteListDataViewModel for CredentialId: {CredentialId}", CredentialId);

        try
        {
            await TryShowOverlayAsync();

            StatusMessage = "Loading data...";
            var data = await _listedTenantsService.GetListedTenantsDataByCredentialId(CredentialId);

            // With null data the lists stay as they are, which is empty on the first call.
            if (data != null)
            {
                _logger.LogInformation("Initial data loaded. IsSynchronizationInProcess: {IsSynchronizationInProcess}, AvailableItems: {AvailableItemsCount}, WhiteListedItems: {WhiteListedItemsCount}",
                    data.IsSynchronizationInProcess, data.AvailableTenantData?.Count ?? 0, data.WhiteListedTenantData?.Count ?? 0);

                // LoadFromModel sets IsImportingInProcess from the data, and that decides whether
                // polling starts.
                LoadFromModel(data);

                if (IsImportingInProcess)
                {
                    _logger.LogInformation("Import in process detected during initialization, starting polling");
                    StartPollingImportStatus();
                }
            }
            else
            {
                _logger.LogWarning("No initial data found for CredentialId: {CredentialId}", CredentialId);
                IsImportingInProcess = false;
            }

            // Also replaces the status after the null-data warning. The first poll comes only
            // after a full interval, so it does not overwrite this message right away.
            StatusMessage = "Loaded.";
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to initialize data for CredentialId: {CredentialId}", CredentialId);
            StatusMessage = $"Load failed: {ex.Message}";
        }
        finally
        {
            await TryHideOverlayAsync();
        }
    }

    [RelayCommand]
    public void Close()
    {
        _logger.LogInformation("Closing ListedTenantsDataViewModel for CredentialId: {CredentialId}", CredentialId);
        // Cancelling stops the loop at its next delay or cancellation check; a service call
        // already in progress is not interrupted by this.
        StopPollingImportStatus();
        RequestClose?.Invoke();
    }

    /// <summary>
    /// Replaces both lists with the service's contents, so unsaved whitelist edits and all
    /// selections are discarded.
    /// </summary>
    private void LoadFromModel(ListedTenantsData model)
    {
        // Update available collection without recreating binding source
        UpdateCollection(AvailableTenantData, model.AvailableTenantData ?? new List<string>());
        // Update whitelist preserving instance
        UpdateCollection(WhiteListedTenantData, (model.WhiteListedTenantData ?? new List<string>()).Distinct());
        SelectedAvailableItem = null;
        SelectedAvailableItems.Clear();
        SelectedWhiteListedItems.Clear();
        IsImportingInProcess = model.IsSynchronizationInProcess;
        // Explicit recompute so the selection checks run once against the final contents of both
        // lists.
        RecomputeAvailableFiltered();
    }

    /// <summary>
    /// Syncs in place: removes target items absent from source, then appends missing source items,
    /// and existing items keep their positions. Example: target [a,b] with source [c,a] gives
    /// [a,c]. The source is enumerated twice, once into the set and once in the loop.
    /// </summary>
    private static void UpdateCollection(ObservableCollection<string> target, IEnumerable<string> source)
    {
        var srcSet = new HashSet<string>(source);
        // Remove items no longer present (iterate backwards)
        for (int i = target.Count - 1; i >= 0; i--)
        {
            if (!srcSet.Contains(target[i]))
                target.RemoveAt(i);
        }
        // Add new items
        foreach (var item in source)
        {
            if (!target.Contains(item))
                target.Add(item);
        }
    }

    private void StartPollingImportStatus()
    {
        _logger.LogDebug("Starting polling for import status");
        // Stopping first ensures only the newest loop holds a live token.
        StopPollingImportStatus();
        _pollingCancellationTokenSource = new CancellationTokenSource();
        // Fire-and-forget; PollImportStatusAsync catches its own exceptions.
        _ = PollImportStatusAsync(_pollingCancellationTokenSource.Token);
    }

    private void StopPollingImportStatus()
    {
        if (_pollingCancellationTokenSource != null)
        {
            _logger.LogDebug("Stopping polling for import status");
            // Cancel comes before Dispose. The running loop's Task.Delay then throws
            // OperationCanceledException, which is caught at the bottom of the loop method.
            _pollingCancellationTokenSource?.Cancel();
            _pollingCancellationTokenSource?.Dispose();
            _pollingCancellationTokenSource = null;
        }
    }

    private async Task PollImportStatusAsync(CancellationToken cancellationToken)
    {
        _logger.LogInformation("Starting polling loop for import status with {IntervalSeconds}s interval", _pollingInterval.TotalSeconds);

        try
        {
            int pollCount = 0;
            // The flag is re-read on every pass, so a LoadFromModel that clears it also ends the
            // loop.
            while (IsImportingInProcess && !cancellationToken.IsCancellationRequested)
            {
                // Task.Delay throws when cancelled; the check below only catches cancellation that
                // arrives just after the delay completes.
                await Task.Delay(_pollingInterval, cancellationToken);

                if (cancellationToken.IsCancellationRequested)
                {
                    _logger.LogDebug("Polling cancelled");
                    break;
                }

                pollCount++;
                _logger.LogDebug("Polling attempt #{PollCount} for CredentialId: {CredentialId}", pollCount, CredentialId);

                try
                {
                    var data = await _listedTenantsService.GetListedTenantsDataByCredentialId(CredentialId);

                    if (data is null)
                    {
                        _logger.LogWarning("Polling returned null data for CredentialId: {CredentialId}", CredentialId);
                        // Null data skips this attempt and waits another full interval.
                        continue;
                    }

                    var wasImporting = IsImportingInProcess;
                    _logger.LogDebug("Poll #{PollCount}: Current status: {CurrentStatus}, New status: {NewStatus}",
                        pollCount, wasImporting, data.IsSynchronizationInProcess);

                    // While the flag is unchanged nothing is reloaded, so list changes the service
                    // makes during synchronization show only when the flag flips.
                    if (data.IsSynchronizationInProcess == wasImporting)
                    {
                        _logger.LogDebug("No status change detected, continuing polling");
                        continue;
                    }

                    _logger.LogInformation("Import status changed from {OldStatus} to {NewStatus}", wasImporting, data.IsSynchronizationInProcess);
                    LoadFromModel(data);

                    // A true-to-false change ends the loop; any other change reloads the data and
                    // keeps polling while the flag is true.
                    if (wasImporting && !IsImportingInProcess)
                    {
                        _logger.LogInformation("Import process completed after {PollCount} polling attempts", pollCount);
                        StatusMessage = "Import completed.";
                        break;
                    }
                }
                catch (Exception ex)
                {
                    // Errors in a single attempt are logged and shown, and polling continues after
                    // the next interval.
                    _logger.LogWarning(ex, "Error during polling attempt #{PollCount} for CredentialId: {CredentialId}", pollCount, CredentialId);
                    StatusMessage = $"Status check failed: {ex.Message}";
                }
            }
        }
        catch (OperationCanceledException)
        {
            _logger.LogDebug("Polling operation was cancelled");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Unexpected error in polling loop for CredentialId: {CredentialId}", CredentialId);
            StatusMessage = $"Polling error: {ex.Message}";
        }
    }

    private async Task TryShowOverlayAsync()
    {
        // Skips the update when no WPF application or dispatcher is available, or when the
        // dispatcher is shutting down.
        var dispatcher = Application.Current?.Dispatcher;
        if (dispatcher is null || dispatcher.HasShutdownStarted || dispatcher.HasShutdownFinished)
            return;

        // On the dispatcher thread the property is set directly. Otherwise the set is queued at
        // Background priority and awaited.
        if (dispatcher.CheckAccess())
        {
            IsOverlayVisible = true;
            return;
        }

        try
        {
            await dispatcher.InvokeAsync(() => IsOverlayVisible = true, System.Windows.Threading.DispatcherPriority.Background);
        }
        catch (TaskCanceledException) { }
        catch (OperationCanceledException) { }
    }

    private async Task TryHideOverlayAsync()
    {
        // Mirrors TryShowOverlayAsync with the same shutdown checks, so the finally blocks can
        // always call it without failing.
        var dispatcher = Application.Current?.Dispatcher;
        if (dispatcher is null || dispatcher.HasShutdownStarted || dispatcher.HasShutdownFinished)
            return;

        if (dispatcher.CheckAccess())
        {
            IsOverlayVisible = false;
            return;
        }

        try
        {
            await dispatcher.InvokeAsync(() => IsOverlayVisible = false, System.Windows.Threading.DispatcherPriority.Background);
        }
        catch (TaskCanceledException) { }
        catch (OperationCanceledException) { }
    }
}
