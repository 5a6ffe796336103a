/*
 * Contract for checking, installing and reporting Playwright prerequisites; each call except
 * ArePrerequisitesMet accepts a cancellation token.
 */
using BravaTia.CloudBrokerAgent.Domain.Entities;

namespace CloudBrokerAgentUI.Core.Services.SaaSIntegrationServices;

public interface IPlaywrightPrerequisiteService
{
    Task<PrerequisiteStatus> CheckPrerequisitesAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Returns nothing, so callers follow the installation through the optional progress reporter
    /// or GetInstallationStatusAsync; force defaults to false.
    /// </summary>
    void InstallPrerequisitesAsync(bool force = false, IProgress<InstallationStatus>? progress = null, CancellationToken cancellationToken = default);

    Task<InstallationStatus> GetInstallationStatusAsync(CancellationToken cancellationToken = default);

    bool ArePrerequisitesMet(PrerequisiteStatus status);
}
