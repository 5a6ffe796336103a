/*
 * Checks for and installs the Chromium browser that Playwright drives. CheckPrerequisitesAsync
 * proves readiness by actually launching a headless Chromium and closing it.
 * InstallPrerequisitesAsync starts Playwright's installer on a background task and returns at
 * once. Progress goes both to the optional IProgress and to the shared _installationStatus, which
 * GetInstallationStatusAsync returns.
 */
using BravaTia.CloudBrokerAgent.Domain.Entities;
using Microsoft.Extensions.Logging;
using Microsoft.Playwright;

namespace CloudBrokerAgentUI.Core.Services.SaaSIntegrationServices;

/// <summary>
/// The integrations record and replay with Playwright's Chromium: checks that it starts, and
/// installs it with Playwright's own installer in the background, reporting each step.
/// </summary>
public class PlaywrightPrerequisiteService : IPlaywrightPrerequisiteService
{
    private const string Component = "chromium";
    private readonly ILogger<PlaywrightPrerequisiteService> _logger;
    /// <summary>
    /// Holds "not_started" until the first install; Report replaces the whole object each time
    /// rather than editing it.
    /// </summary>
    private InstallationStatus _installationStatus = new() { OverallStatus = "not_started" };

    public PlaywrightPrerequisiteService(ILogger<PlaywrightPrerequisiteService> logger)
    {
        _logger = logger;
    }

    public async Task<PrerequisiteStatus> CheckPrerequisitesAsync(CancellationToken cancellationToken = default)
    {
        var component = new ComponentStatus { Status = "installed", Message = "Chromium starts" };
        try
        {
            using var playwright = await Playwright.CreateAsync();
            await using var browser = await playwright.Chromium.LaunchAsync(new BrowserTypeLaunchOptions { Headless = true });
        }
        catch (Exception ex)
        {
            // Any launch failure, for example a missing browser, marks the component missing with
            // the exception's message.
            _logger.LogWarning(ex, "Playwright Chromium is not ready");
            component = new ComponentStatus { Status = "missing", Message = ex.Message };
        }

        var status = new PrerequisiteStatus { Timestamp = DateTime.UtcNow.ToString("o") };
        status.Components[Component] = component;
        // The overall status follows the single component: ready or missing.
        status.OverallStatus = component.Status == "installed" ? "ready" : "missing";
        return status;
    }

    public void InstallPrerequisitesAsync(bool force = false, IProgress<InstallationStatus>? progress = null, CancellationToken cancellationToken = default)
    {
        // Fire-and-forget: the method returns before installation starts, and a cancelled token
        // only stops the task if it hasn't started yet.
        _ = Task.Run(() =>
        {
            Report("installing", "Installing Chromium...", progress);
            try
            {
                // Runs the installer in-process with the same arguments as the Playwright command
                // line, adding --force when force is set; exit code 0 counts as installed.
                var exitCode = Microsoft.Playwright.Program.Main(force ? ["install", "--force", Component] : ["install", Component]);
                Report(exitCode == 0 ? "installed" : "failed", $"Playwright installer exited with {exitCode}", progress);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Playwright installation failed");
                Report("failed", ex.Message, progress);
            }
        }, cancellationToken);
    }

    public Task<InstallationStatus> GetInstallationStatusAsync(CancellationToken cancellationToken = default)
        => Task.FromResult(_installationStatus);

    /// <summary>
    /// A null status counts as not met.
    /// </summary>
    public bool ArePrerequisitesMet(PrerequisiteStatus status) => status?.OverallStatus == "ready";

    private void Report(string overallStatus, string message, IProgress<InstallationStatus>? progress)
    {
        var now = DateTime.UtcNow.ToString("o");
        // Started is set only when installing begins and is then carried over; Completed stays
        // empty until a final status. Installing at T1 and then installed at T2 gives Started T1
        // and Completed T2.
        var status = new InstallationStatus
        {
            Started = overallStatus == "installing" ? now : _installationStatus.Started,
            Completed = overallStatus == "installing" ? string.Empty : now,
            LastUpdated = now,
            OverallStatus = overallStatus
        };
        status.Components[Component] = new InstallationComponentStatus { Status = overallStatus, Message = message };
        _installationStatus = status;
        progress?.Report(status);
    }
}
