/*
 * Installs the newest updater MSI in the shared update directory by handing it to a PowerShell
 * script that runs as a separate process. The directory comes from
 * GetSaaSAgentUpdateLocationCommand, and the candidate files are ranked by the version parsed from
 * their names. The shipped script is copied to a uniquely named temp file before launch. The
 * handler returns as soon as the process starts and never waits for the update to finish or checks
 * its outcome. Every failure, from an empty folder to a process that will not start, is logged and
 * rethrown.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace BravaTia.CloudBrokerAgent.Application.ConfigRequests.Commands.SaaSAgentUpdater
{
    /// <summary>
    /// Command to trigger updating of the BravaTia SaaS Agent Service using PowerShell
    /// </summary>
    public record StartSaaSAgentUpdatingCommand : IRequest;

    /// <summary>
    /// Handler for updating the BravaTia SaaS Agent Service using PowerShell
    /// </summary>
    public class StartSaaSAgentUpdatingCommandHandler : IRequestHandler<StartSaaSAgentUpdatingCommand>
    {
        private readonly IMediator _mediator;
        private readonly ILogger<StartSaaSAgentUpdatingCommandHandler> _logger;

        public StartSaaSAgentUpdatingCommandHandler(
            IMediator mediator,
            ILogger<StartSaaSAgentUpdatingCommandHandler> logger)
        {
            _mediator = mediator;
            _logger = logger;
        }

        public async Task Handle(StartSaaSAgentUpdatingCommand request, CancellationToken cancellationToken)
        {
            _logger.LogInformation("Starting SaaS Agent update process");

            try
            {
                // Get the configured location
                _logger.LogInformation("Getting SaaS Agent update location");
                var updatesDirectory = await _mediator.Send(new GetSaaSAgentUpdateLocationCommand(), cancellationToken);
                _logger.LogInformation("Updates directory: {UpdatesDirectory}", updatesDirectory);

                // Find MSI file with naming prefix BravaTiaSaaSAgent_ and the latest version
                _logger.LogInformation("Searching for MSI files with pattern: {Pattern}", "BravaTiaSaaSAgent_*.msi");
                var msiFiles = Directory.GetFiles(updatesDirectory, "BravaTiaSaaSAgent_*.msi");
                _logger.LogInformation("Found {Count} MSI files", msiFiles.Length);

                if (msiFiles.Length == 0)
                {
                    _logger.LogError("No MSI updater file found in updates directory: {Directory}", updatesDirectory);
                    // An empty folder is an error here, unlike in the delete handler. The
                    // directory is passed as the exception's file name so logs show where the
                    // search ran.
                    throw new FileNotFoundException("No MSI updater file found in updates directory.", updatesDirectory);
                }

                // Log all found files first to debug
                foreach (var file in msiFiles)
                {
                    _logger.LogDebug("Found MSI file: {FileName}", Path.GetFileName(file));
                }

                // Parse version from filenames: BravaTiaSaaSAgent_25.10.12.1310
                // The filename format is: BravaTiaSaaSAgent_<version>
                string latestMsiFile = null;
                // These hold the running maximum over the parsed versions. Both stay null until a
                // file with a parsable version is seen, and the check after the loop relies on
                // that.
                Version latestVersion = null;

                foreach (var file in msiFiles)
                {
                    var fileName = Path.GetFileNameWithoutExtension(file);
                    _logger.LogDebug("Processing file: {FileName}", fileName);

                    // Extract version after the last underscore
                    var parts = fileName.Split('_');
                    if (parts.Length < 2)
                    {
                        _logger.LogWarning("Skipping file {FileName} - invalid naming convention", fileName);
                        continue;
                    }

                    // Only the text after the last underscore counts, so a name like
                    // Prefix_extra_1.2.3 still yields 1.2.3.
                    var versionPart = parts[parts.Length - 1]; // Last part should be the version
                    _logger.LogDebug("Extracted version part: {VersionPart}", versionPart);

                    // Check if it's a valid version format
                    if (!Version.TryParse(versionPart, out var version))
                    {
                        // Version.TryParse needs two to four numeric, dot-separated components, so
                        // a bare 5 or a suffix like 1.2-beta is skipped instead of failing the
                        // run.
                        _logger.LogWarning("Skipping file {FileName} - unable to parse version: {VersionPart}", fileName, versionPart);
                        continue;
                    }

                    _logger.LogDebug("Parsed version: {Version}", version);

                    // Version compares each component as a number, so 1.2.10 beats 1.2.9, where
                    // string order would not. Only a strictly greater version replaces the current
                    // one, so equal versions keep whichever file was enumerated first.
                    if (latestVersion == null || version > latestVersion)
                    {
                        _logger.LogInformation("Found newer version: {Version} in file {FileName}", version, fileName);
                        latestVersion = version;
                        latestMsiFile = file;
                    }
                    else
                    {
                        _logger.LogDebug("Skipping file {FileName} - version {Version} is not newer than current latest {LatestVersion}", fileName, version, latestVersion);
                    }
                }

                // This is null only when files matched the pattern but none had a parsable
                // version.
                if (latestMsiFile == null)
                {
                    _logger.LogError("No valid MSI file with a parsable version was found");
                    throw new InvalidOperationException("No valid MSI file with a parsable version was found.");
                }

                _logger.LogInformation("Selected MSI for update: {MsiPath} (Version: {Version})", latestMsiFile, latestVersion);

                // Build PowerShell script path
                var scriptSourcePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Scripts", "SaaSAgentUpdateScript.ps1");
                _logger.LogInformation("Script source path: {ScriptSourcePath}", scriptSourcePath);

                // The script is looked up in a Scripts folder beside the application binaries.
                if (!File.Exists(scriptSourcePath))
                {
                    _logger.LogError("PowerShell script not found at: {ScriptSourcePath}", scriptSourcePath);
                    throw new FileNotFoundException("PowerShell script not found.", scriptSourcePath);
                }

                // Create a temp copy of the script
                var tempScriptPath = Path.Combine(Path.GetTempPath(), $"saasagent_update_{Guid.NewGuid():N}.ps1");
                _logger.LogInformation("Copying script to temp location: {TempScriptPath}", tempScriptPath);
                // The process runs a copy whose name includes a GUID in N format (32 hex digits),
                // so concurrent runs never share or overwrite one script file. The overwrite
                // option matters only on a name clash.
                File.Copy(scriptSourcePath, tempScriptPath, overwrite: true);
                _logger.LogInformation("Script copied successfully");

                // Start PowerShell process with the selected MSI
                _logger.LogInformation("Preparing to start PowerShell update process");
                // ArgumentList passes each item as its own argument with quoting handled, so paths
                // with spaces reach the script's -File and -MsiPath parameters intact. Bypass lets
                // the copied script run whatever the machine's execution policy is, and no output
                // is captured.
                var startInfo = new ProcessStartInfo
                {
                    FileName = "powershell",
                    ArgumentList =
                    {
                        "-NoProfile",
                        "-ExecutionPolicy", "Bypass",
                        "-File", tempScriptPath,
                        "-MsiPath", latestMsiFile
                    },
                    UseShellExecute = false,
                    RedirectStandardOutput = false,
                    RedirectStandardError = false,
                    CreateNoWindow = true
                };

                _logger.LogInformation("PowerShell arguments: {Arguments}", string.Join(" ", startInfo.ArgumentList));

                // Disposing the Process object at the end of the method only releases its handle.
                // The started PowerShell process keeps running on its own.
                using var process = new Process { StartInfo = startInfo };
                _logger.LogInformation("Starting PowerShell process");

                // Start returns false when no new process was started, and that case is treated as
                // a failure.
                if (process.Start())
                {
                    _logger.LogInformation("PowerShell update process started successfully with PID: {ProcessId}", process.Id);
                    _logger.LogInformation("SaaS Agent update process initiated - the service will be updated in the background");
                }
                else
                {
                    _logger.LogError("Failed to start PowerShell update process");
                    throw new InvalidOperationException("Failed to start PowerShell update process");
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error occurred during SaaS Agent update process: {Message}", ex.Message);
                // Failures thrown above are logged once where they arise and again here with their
                // message, then rethrown unchanged.
                throw;
            }
        }
    }
}
