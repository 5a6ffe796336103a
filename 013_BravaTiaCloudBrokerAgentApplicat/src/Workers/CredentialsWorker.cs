/*
 * Removes stored credentials together with what is tied to them: the scheduled scan-data inquiry
 * job, the database row, the matching protected data entry and the listed tenant data, then
 * republishes the agent configuration. DeleteCredentialsByIdsAsync runs the single delete for each
 * Id and collects failures instead of stopping. Protected data is read and written as one list, so
 * removing an entry means loading them all and writing back the rest.
 */
using Microsoft.Extensions.Logging;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Jobs;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Services;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Workers;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Helpers.Attributes;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums;

namespace BravaTia.CloudBrokerAgent.Application.Workers;

public class CredentialsWorker : ICredentialsWorker
{
    private IPersistorService _persistorService;
    private IPluginScanDataInquiryJob _pluginScanDataInquiry;
    private ILogger<CredentialsWorker> _logger;
    private IAssetManagementEventsWorker _assetManagementEventsWorker;
    private IProtectedDataService _protectedDataService;

    public CredentialsWorker(
        IPersistorService persistorService,
        IPluginScanDataInquiryJob pluginScanDataInquiry,
        ILogger<CredentialsWorker> logger,
        IAssetManagementEventsWorker assetManagementEventsWorker,
        IProtectedDataService protectedDataService)
    {
        _persistorService = persistorService;
        _pluginScanDataInquiry = pluginScanDataInquiry;
        _assetManagementEventsWorker = assetManagementEventsWorker;
        _logger = logger;
        _protectedDataService = protectedDataService;
    }

    /// <summary>
    /// Steps run in a fixed order and are not undone: if a later step throws, the job and rows
    /// already removed stay removed, and the exception is logged and rethrown.
    /// </summary>
    public async Task DeleteCredentialByIdAsync(int credentialId, CancellationToken cancellationToken)
    {
        // Kept at the enum's default so the catch block has a value to log when the failure comes
        // before the credential is loaded.
        PluginType plugin = default;

        _logger.LogInformation("Starting to delete credential with ID: {CredentialId}", credentialId);

        try
        {
            Credential? credential = _persistorService.GetCredentialById(credentialId);
            if (credential is null)
            {
                // An unknown Id is not an error; the method returns without deleting or publishing
                // anything.
                _logger.LogWarning("Credential with ID {CredentialId} not found", credentialId);
                return;
            }

            // The credential stores its plugin type as an int, cast back to the enum here.
            plugin = (PluginType)credential.PluginType;
            _logger.LogDebug("Deleting credential for plugin type: {PluginType}, Customer: {Customer}",
                plugin, credential.Customer);

            // Delete associated job first
            await _pluginScanDataInquiry.DeleteJobAsync(credential.Id, credential.Customer);
            _logger.LogDebug("Deleted job for credential ID: {CredentialId}", credentialId);

            // Delete credential from database
            _persistorService.DeleteCredentialById(credential.Id);
            _logger.LogDebug("Deleted credential from database: {CredentialId}", credentialId);

            // Delete protected data if applicable
            if (PluginOptionAttribute.IsProtectedCredentialAvailable((Enum)plugin) ||
                PluginOptionAttribute.IsAccountUrlAvailable((Enum)plugin))
            {
                // Protected data is touched only for plugin types whose PluginOption attribute
                // reports a protected credential or an account URL.
                _logger.LogDebug("Deleting protected data for credential ID: {CredentialId}", credentialId);
                await DeleteDataProtectAsync(credential, cancellationToken);
            }

            // Delete tenant data
            _persistorService.DeleteListedTenantsDataByCredentialId(credentialId);
            // The publish that follows builds the configuration after all these deletions, so
            // receivers get the state without this credential.
            _logger.LogDebug("Deleted listed tenants data for credential ID: {CredentialId}", credentialId);

            // Publish asset event
            await _assetManagementEventsWorker.PublishAssetEventAsync(cancellationToken);

            _logger.LogInformation("Successfully deleted credential with ID: {CredentialId}", credentialId);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to delete credential with ID: {CredentialId}, Plugin: {PluginType}",
                credentialId, plugin);
            // A bare throw keeps the original stack trace and lets DeleteCredentialsByIdsAsync
            // record the failure.
            throw;
        }
    }

    /// <summary>
    /// An empty list, or no entry with this credential's Id and plugin type, is logged as a warning
    /// and ends the method without error.
    /// </summary>
    private async Task DeleteDataProtectAsync(Credential credential, CancellationToken cancellationToken)
    {
        _logger.LogDebug("Loading protected data for deletion, credential ID: {CredentialId}", credential.Id);

        List<ProtectedCredentialData> protectedCredentialList = await _protectedDataService.GetProtectedDataAsync(cancellationToken);

        if (protectedCredentialList.Count == 0)
        {
            _logger.LogWarning("No protected data found to delete for credential ID: {CredentialId}", credential.Id);
            return;
        }

        // Check if the credential exists in the protected data
        ProtectedCredentialData? existingData = protectedCredentialList
            .FirstOrDefault(x => x.Id == credential.Id && x.PluginType == credential.PluginType);

        if (existingData is null)
        {
            _logger.LogWarning("Protected data not found for credential ID: {CredentialId}, Plugin: {PluginType}",
                credential.Id, credential.PluginType);
            return;
        }

        // A match was found above, so a single-entry list holds only this credential and the whole
        // file can be removed.
        if (protectedCredentialList.Count == 1)
        {
            // Only one credential exists, so delete the entire file
            await _protectedDataService.DeleteProtectedDataFileAsync(cancellationToken);
        }
        else
        {
            // Multiple credentials exist, so preserve the file but remove this credential
            _logger.LogDebug("Removing credential from protected data file. Remaining count: {Count}",
                protectedCredentialList.Count - 1);

            // Keeps every entry with a different Id; for example, entries with Ids 3, 5 and 9 and
            // credential 5 leave 3 and 9 to be written.
            List<ProtectedCredentialData> updatedCredentialList = protectedCredentialList
                .Where(x => x.Id != credential.Id)
                .ToList();

            // A false result becomes an InvalidOperationException, which DeleteCredentialByIdAsync
            // logs and rethrows.
            if (!await _protectedDataService.WriteProtectedDataAsync(updatedCredentialList, cancellationToken))
            {
                _logger.LogError("Failed to write updated protected data after deletion");
                throw new InvalidOperationException("Failed to update protected data file");
            }

            _logger.LogInformation("Successfully removed credential ID: {CredentialId} from protected data",
                credential.Id);
        }
    }

    public async Task DeleteCredentialsByIdsAsync(IEnumerable<int> credentialsIds, CancellationToken cancellationToken)
    {
        // Materialised once so the count and the loop see the same Ids even if the source is lazy.
        var idsList = credentialsIds.ToList();
        _logger.LogInformation("Starting batch deletion of {Count} credentials", idsList.Count);

        var failedDeletions = new List<(int Id, Exception Error)>();

        // Each Id is deleted on its own; a failure is stored and the loop goes on, and nothing is
        // rethrown, so callers learn of failures only from the log. Ids that are not found count
        // as successes, since the single delete returns without throwing.
        foreach (var credentialId in idsList)
        {
            try
            {
                await DeleteCredentialByIdAsync(credentialId, cancellationToken);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to delete credential {CredentialId} in batch operation", credentialId);
                failedDeletions.Add((credentialId, ex));
            }
        }

        // For example, Ids 1, 2 and 3 with 2 failing log 1 failure out of 3 with failed IDs 2.
        if (failedDeletions.Any())
        {
            _logger.LogWarning(
                "Batch deletion completed with {FailedCount} failures out of {TotalCount} credentials. Failed IDs: {FailedIds}",
                failedDeletions.Count, idsList.Count, string.Join(", ", failedDeletions.Select(f => f.Id)));
        }
        else
        {
            _logger.LogInformation("Successfully deleted all {Count} credentials in batch operation", idsList.Count);
        }
    }
}
