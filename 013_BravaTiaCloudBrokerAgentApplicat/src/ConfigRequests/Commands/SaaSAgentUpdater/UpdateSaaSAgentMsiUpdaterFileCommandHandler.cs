/*
 * Saves an uploaded MSI into the update folder only when the version in its file name is newer
 * than every version read from matching files already there. Handle checks the upload is
 * non-empty, ends in .msi and carries a four-part version, asks the mediator for the folder path,
 * scans that folder for the highest existing version, and then writes the file under a name built
 * from the version alone. Failures are logged and rethrown, while an equal or older version
 * returns without writing anything.
 */
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Logging;
using MediatR;
using BravaTia.CloudBrokerAgent.Helpers;

namespace BravaTia.CloudBrokerAgent.Application.ConfigRequests.Commands.SaaSAgentUpdater;

public class UpdateSaaSAgentMsiUpdaterFileCommandHandler : IRequestHandler<UpdateSaaSAgentMsiUpdaterFileCommand>
{
    private readonly IMediator _mediator;
    private readonly ILogger<UpdateSaaSAgentMsiUpdaterFileCommandHandler> _logger;

    public UpdateSaaSAgentMsiUpdaterFileCommandHandler(
        IMediator mediator,
        ILogger<UpdateSaaSAgentMsiUpdaterFileCommandHandler> logger)
    {
        _mediator = mediator;
        _logger = logger;
    }

    public async Task Handle(UpdateSaaSAgentMsiUpdaterFileCommand request, CancellationToken cancellationToken)
    {
        // Cancelling either the token carried in the command or the one given to Handle cancels
        // ct, which governs the folder lookup and the file copy.
        using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(request.CancellationToken, cancellationToken);
        var ct = linkedCts.Token;

        _logger.LogInformation("Starting SaaS Agent MSI updater file upload process");

        try
        {
            // Validate input
            _logger.LogDebug("Validating uploaded file");
            
            if (request.File == null || request.File.Length == 0)
            {
                _logger.LogError("MSI file is missing or empty");
                throw new ArgumentException("MSI file is missing or empty.", nameof(request));
            }

            _logger.LogInformation("Received file: {FileName}, Size: {FileSize} bytes", 
                request.File.FileName, request.File.Length);

            // Validate file extension
            if (!request.File.FileName.EndsWith(".msi", StringComparison.OrdinalIgnoreCase))
            {
                _logger.LogError("Invalid file extension. Expected .msi, got: {FileName}", request.File.FileName);
                throw new ArgumentException("Only .msi files are allowed.", nameof(request));
            }

            // Extract version from filename
            _logger.LogDebug("Extracting version from filename: {FileName}", request.File.FileName);
            
            var fileName = Path.GetFileNameWithoutExtension(request.File.FileName);
            var versionPattern = @"_(\d+\.\d+\.\d+\.\d+)(?:_r\d+)?$";
            var match = Regex.Match(fileName, versionPattern, RegexOptions.IgnoreCase);

            if (!match.Success)
            {
                _logger.LogError("Could not extract version from filename: {FileName}", request.File.FileName);
                throw new ArgumentException("Could not extract version from filename. Expected format: ...version_rXX.msi (e.g., 25.9.16.954_r38.msi)", nameof(request));
            }

            var versionString = match.Groups[1].Value;
            _logger.LogInformation("Extracted version: {Version}", versionString);

            // Validate version format
            if (!Version.TryParse(versionString, out var incomingVersion))
            {
                // Reached when the pattern matched but a number does not fit a Version component,
                // for example one larger than int.MaxValue.
                _logger.LogError("Invalid version format: {VersionString}", versionString);
                throw new ArgumentException($"Invalid version format: {versionString}. Expected format: x.y.z.w", nameof(request));
            }

            // Get update directory path
            _logger.LogDebug("Getting SaaS Agent update location");
            
            var directoryPath = await _mediator.Send(new GetSaaSAgentUpdateLocationCommand(), ct);
            _logger.LogInformation("Update directory path: {DirectoryPath}", directoryPath);

            // Check existing versions
            _logger.LogDebug("Checking for existing MSI files in directory");
            
            // A missing folder counts as holding no versions rather than failing, and only
            // top-level files matching the prefix pattern are considered.
            var existingFiles = Directory.Exists(directoryPath) 
                ? Directory.GetFiles(directoryPath, "BravaTiaSaaSAgent_*.msi", SearchOption.TopDirectoryOnly)
                : Array.Empty<string>();
            _logger.LogInformation("Found {ExistingFileCount} existing MSI files", existingFiles.Length);

            Version? maxExistingVersion = null;

            foreach (var existingFile in existingFiles)
            {
                var existingFileName = Path.GetFileNameWithoutExtension(existingFile);
                _logger.LogDebug("Processing existing file: {ExistingFileName}", existingFileName);
                
                // Split the filename in an array by underscore
                var parts = existingFileName.Split('_');

                // A name with no underscore splits into one part and is skipped.
                if (parts.Length < 2)
                {
                    _logger.LogWarning("Skipping file with invalid name format: {ExistingFileName}", existingFileName);
                    continue;
                }
                
                // Get latest part which is the version
                var versionPart = parts[^1];
                
                if (!Version.TryParse(versionPart, out var existingVersion))
                {
                    _logger.LogWarning("Skipping file with invalid version: {VersionPart} in {ExistingFileName}", 
                        versionPart, existingFileName);
                    continue;
                }

                _logger.LogDebug("Found existing version: {ExistingVersion}", existingVersion);

                if (maxExistingVersion == null || existingVersion > maxExistingVersion)
                {
                    maxExistingVersion = existingVersion;
                }
            }

            if (maxExistingVersion is not null)
            {
                _logger.LogInformation("Maximum existing version: {MaxExistingVersion}", maxExistingVersion);
                
                // An equal version also skips, so uploading the version already present returns
                // normally, writes nothing and raises no error.
                if (incomingVersion <= maxExistingVersion)
                {
                    _logger.LogWarning("Incoming version {IncomingVersion} is not greater than the current version {MaxExistingVersion}. Skipping update.", 
                        incomingVersion, maxExistingVersion);
                    return;
                }
                _logger.LogInformation("Version check passed. Incoming version {IncomingVersion} is newer than existing {MaxExistingVersion}", 
                    incomingVersion, maxExistingVersion);
            }
            else
            {
                _logger.LogInformation("No existing versions found. Proceeding with installation of version {IncomingVersion}", incomingVersion);
            }

            // Create directory if not exists
            if (!Directory.Exists(directoryPath))
            {
                _logger.LogInformation("Creating update directory: {DirectoryPath}", directoryPath);
                // Created only now, after the version check, so a skipped upload leaves no empty
                // folder behind.
                Directory.CreateDirectory(directoryPath);
            }

            // Save the MSI file
            var fileToSaveName = Constants.GetMsiUpdaterFileName(versionString);
            // The helper receives only the extracted version, so nothing else from the uploaded
            // name, such as its _r suffix, can reach the saved file name.
            var targetPath = Path.Combine(directoryPath, fileToSaveName);
            _logger.LogInformation("Saving MSI file to: {TargetPath}", targetPath);

            // FileMode.Create overwrites a file of the same name, and FileShare.None keeps others
            // from opening it during the copy.
            await using var fs = new FileStream(targetPath, FileMode.Create, FileAccess.Write, FileShare.None);
            await request.File.CopyToAsync(fs, ct);

            _logger.LogInformation("Successfully saved MSI updater file. Version: {Version}, Path: {TargetPath}", versionString, targetPath);
        }
        catch (Exception ex)
        {
            // Validation errors were already logged where they were thrown, so they appear twice;
            // throw keeps the original exception and stack.
            _logger.LogError(ex, "Error occurred while processing SaaS Agent MSI updater file upload");
            throw;
        }
    }
}
