/*
 * Async contract that sets a credential's sync status by id, with one method per status plus one
 * that takes a server status string.
 */
namespace BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Workers;

public interface IPluginSyncStatusWorker
{
    Task SetUnknownStatusAsync(int credentialId, string message, CancellationToken cancellationToken);
    Task SetErrorStatusAsync(int credentialId, string errorMessage, CancellationToken cancellationToken);
    /// <summary>
    /// Only the error and unknown setters require a message; the other three default it to null and
    /// the token to default.
    /// </summary>
    Task SetUpStatusAsync(int credentialId, string? message = null, CancellationToken cancellationToken = default);

    Task SetStatusByServerStatusAsync(int credentialId, string serverStatus, string? message = null,
        CancellationToken cancellationToken = default);

    Task SetDisabledStatusAsync(int credentialId, string? message = null, CancellationToken cancellationToken = default);
}
