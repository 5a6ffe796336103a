using MediatR;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using CloudBrokerAgentUI.Core.Services.SaaSIntegrationServices.IntegrationRequests.Helpers;
using System.Threading;
using System.Threading.Tasks;

namespace CloudBrokerAgentUI.Core.Services.SaaSIntegrationServices.IntegrationRequests.Commands;

/// <summary>
/// Files are kept unless the caller passes true for deleteFiles.
/// </summary>
public record DeleteIntegrationCommand(string serviceUrl, bool deleteFiles = false) : IRequest<bool>;

public class DeleteIntegrationCommandHandler : IRequestHandler<DeleteIntegrationCommand, bool>
{
    private readonly ILogger<DeleteIntegrationCommandHandler> _logger;
    private readonly IIntegrationService _integrationService;

    public DeleteIntegrationCommandHandler(ILogger<DeleteIntegrationCommandHandler> logger, IIntegrationService integrationService)
    {
        _logger = logger;
        _integrationService = integrationService;
    }

    public async Task<bool> Handle(DeleteIntegrationCommand request, CancellationToken cancellationToken)
    {
        var serviceUrl = request.serviceUrl;

        // Extract process key from URL
        var processKey = IntegrationHelper.ParseServiceNameFromUrl(serviceUrl);

        // Check if file deletion is requested
        var deleteFiles = request.deleteFiles;

        // The URL is parsed before this try, so a string the Uri constructor rejects throws out of
        // Handle instead of returning false.
        try
        {
            // First, get the integration to retrieve its ID
            var integration = (await _integrationService.GetIntegrations())
                .FirstOrDefault(x => x.Name == processKey);

            if (integration == null)
            {
                _logger.LogWarning("Integration not found for deletion: {ProcessKey}", processKey);
                return false;
            }

            // Delete from database using the integration ID
            var dbDeleted = await _integrationService.DeleteIntegration(integration.Id);

            // Returning here leaves every file in place.
            if (!dbDeleted)
            {
                _logger.LogError("Failed to delete integration from database: {ProcessKey}", processKey);
                return false;
            }

            _logger.LogInformation("Successfully deleted integration from database: {ProcessKey}", processKey);

            // Optionally delete files
            if (deleteFiles)
            {
                // This method catches its own exceptions, so a cleanup failure cannot turn the
                // true result into false.
                await DeleteIntegrationFilesAsync(processKey);
            }

            return true;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to delete integration: {ProcessKey}", processKey);
            return false;
        }
    }

    /// <summary>
    /// Deletes the integration's main file, then other top-level Records files whose names contain
    /// the key but not another integration's name.
    /// </summary>
    private async Task DeleteIntegrationFilesAsync(string processKey)
    {
        try
        {
            var currentDirectory = Directory.GetCurrentDirectory();
            // Resolved against the process working directory, so the folder found depends on where
            // the host was started.
            var recordsDirectory = Path.Combine(currentDirectory, "Records");

            if (!Directory.Exists(recordsDirectory))
            {
                _logger.LogWarning("Records directory does not exist: {RecordsDirectory}", recordsDirectory);
                return;
            }

            // Delete main integration file
            var integrationFileName = $"integration_{processKey}.cs";
            // For example, the key "app.netlify" gives "integration_app.netlify.cs".
            var integrationFilePath = Path.Combine(recordsDirectory, integrationFileName);

            if (File.Exists(integrationFilePath))
            {
                await Task.Run(() => File.Delete(integrationFilePath));
                _logger.LogInformation("Deleted integration file: {FilePath}", integrationFilePath);
            }

            // Delete related files that might contain the process key
            // Files whose name holds another integration's name (one that contains this key) belong to that integration
            var otherNames = (await _integrationService.GetIntegrations())
                .Select(x => x.Name)
                .Where(n => n != null && n != processKey && n.Contains(processKey, StringComparison.OrdinalIgnoreCase))
                .ToList();
            // Example: with the key "app.netlify" and another integration named "myapp.netlify",
            // the file "integration_myapp.netlify.cs" matches the pattern but is skipped because
            // its name contains "myapp.netlify".
            var relatedFiles = Directory.GetFiles(recordsDirectory, $"*{processKey}*", SearchOption.TopDirectoryOnly)
                .Where(f => !otherNames.Any(n => Path.GetFileName(f).Contains(n, StringComparison.OrdinalIgnoreCase)))
                .ToArray();

            foreach (var file in relatedFiles)
            {
                // Each file gets its own try, so one file that cannot be deleted does not stop the
                // rest.
                try
                {
                    await Task.Run(() => File.Delete(file));
                    _logger.LogDebug("Deleted related file: {FilePath}", file);
                }
                catch (Exception ex)
                {
                    _logger.LogWarning(ex, "Failed to delete related file: {FilePath}", file);
                }
            }

            _logger.LogInformation("Completed file cleanup for integration: {ProcessKey}", processKey);
        }
        catch (Exception ex)
        {
            // Reached when the directory lookup, the integration query or the main file delete
            // throws.
            _logger.LogError(ex, "Failed to delete integration files for: {ProcessKey}", processKey);
        }
    }
}
