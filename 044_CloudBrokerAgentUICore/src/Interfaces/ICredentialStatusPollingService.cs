using CloudBrokerAgentUI.Core.Models;

namespace CloudBrokerAgentUI.Core.Interfaces;

/// <summary>
/// Credentials are keyed by string here, although other services use integer ids.
/// </summary>
public interface ICredentialStatusPollingService
{

    /// <summary>
    /// Subscribes to credential status updates using a specific polling interval.
    /// </summary>
    /// <param name="credentialId">The credential identifier.</param>
    /// <param name="intervalSeconds">Polling interval in seconds.</param>
    /// <param name="onStatusReceived">Callback invoked on status update.</param>
    void Subscribe(string credentialId, int intervalSeconds, Action<ScanStatusDto> onStatusReceived);

    /// <summary>
    /// Unsubscribes the callback from the given credential.
    /// </summary>
    /// <param name="credentialId">The credential identifier.</param>
    void Unsubscribe(string credentialId);
}
