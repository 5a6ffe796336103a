/*
 * Removes every updater MSI that matches the versioned file pattern from the top level of the
 * configured update directory. It gets the directory from GetSaaSAgentUpdateLocationCommand
 * through the mediator, so this handler and the update starter always work on the same resolved
 * path. A missing directory or no matching files ends the call quietly. Any failure to delete is
 * logged and rethrown to the caller.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using System.IO;

namespace BravaTia.CloudBrokerAgent.Application.ConfigRequests.Commands.SaaSAgentUpdater
{
    /// <summary>
    /// Command to delete all existing SaaS Agent MSI updater files from the configured location
    /// </summary>
    public record DeleteSaaSAgentMsiUpdaterFileCommand : IRequest;

    /// <summary>
    /// Handler for deleting all existing SaaS Agent MSI updater files
    /// </summary>
    public class DeleteSaaSAgentMsiUpdaterFileCommandHandler : IRequestHandler<DeleteSaaSAgentMsiUpdaterFileCommand>
    {
        private readonly IMediator _mediator;
        private readonly ILogger<DeleteSaaSAgentMsiUpdaterFileCommandHandler> _logger;

        public DeleteSaaSAgentMsiUpdaterFileCommandHandler(
            IMediator mediator,
            ILogger<DeleteSaaSAgentMsiUpdaterFileCommandHandler> logger)
        {
            _mediator = mediator;
            _logger = logger;
        }

        public async Task Handle(DeleteSaaSAgentMsiUpdaterFileCommand request, CancellationToken cancellationToken)
        {
            _logger.LogInformation("Starting deletion of existing SaaS Agent MSI updater files");

            try
            {
                // Get the configured location
                _logger.LogDebug("Getting SaaS Agent update location");
                // The location handler resolves relative paths against the app base directory and
                // creates the folder, so this is an absolute path to a folder that existed a
                // moment ago.
                var locationResult = await _mediator.Send(new GetSaaSAgentUpdateLocationCommand(), cancellationToken);

                _logger.LogInformation("Update directory path: {DirectoryPath}", locationResult);

                // Check if directory exists
                if (!Directory.Exists(locationResult))
                {
                    // This runs only if the folder was removed after the location handler created
                    // it, and a missing folder counts as success, not an error.
                    _logger.LogInformation("Directory does not exist: {DirectoryPath}. Nothing to delete.", locationResult);
                    return;
                }

                // Find all SaaS Agent MSI updater files
                _logger.LogDebug("Searching for existing MSI files in directory");
                // TopDirectoryOnly leaves matching files in subfolders alone. The update starter
                // searches with the same pattern at the same depth, so every file it could install
                // is removed here.
                var files = Directory.GetFiles(locationResult, "BravaTiaSaaSAgent_*.msi", SearchOption.TopDirectoryOnly);
                _logger.LogInformation("Found {ExistingFileCount} existing MSI files to delete", files.Length);

                if (files.Length == 0)
                {
                    _logger.LogInformation("No existing MSI files found. Nothing to delete.");
                    return;
                }

                // Delete all found files
                foreach (var filePath in files)
                {
                    try
                    {
                        _logger.LogDebug("Deleting file: {FilePath}", filePath);
                        // The first file that cannot be deleted stops the loop. Its error is
                        // logged here, rethrown, and logged again by the outer catch, and any
                        // files after it stay on disk.
                        File.Delete(filePath);
                        _logger.LogInformation("Successfully deleted file: {FilePath}", filePath);
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, "Failed to delete file: {FilePath}", filePath);
                        throw;
                    }
                }

                _logger.LogInformation("Successfully deleted all {DeletedFileCount} existing MSI updater files", files.Length);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error occurred while deleting SaaS Agent MSI updater files");
                // The bare throw passes the original exception and stack trace to the caller.
                throw;
            }
        }
    }
}
