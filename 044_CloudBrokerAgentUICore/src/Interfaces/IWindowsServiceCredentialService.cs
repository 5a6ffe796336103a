/*
 * Contract checking a named service's login and password; the result holds a validity flag and an
 * optional warning.
 */
using CloudBrokerAgentUI.Core.Models;

namespace CloudBrokerAgentUI.Core.Interfaces;

public interface IWindowsServiceCredentialService
{
    /// <summary>
    /// Check Login/Password credentials
    /// </summary>
    Task<UserCredentialCheckResult> CheckServiceCredentialsAsync(string serviceName,
        CancellationToken cancellationToken = default);
}
