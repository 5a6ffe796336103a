/*
 * Turns plugin sync outcomes into credential status updates. Each method builds an
 * UpdateCredentialStatusCommand with a fixed SyncStatus and hands it to the MediatR sender. It
 * returns the send task directly instead of awaiting it. SetStatusByServerStatusAsync classifies a
 * free-text server status and delegates to the Up or Error setter.
 */
using MediatR;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Workers;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.UpdateCredentialStatusCommand;
using BravaTia.CloudBrokerAgent.Domain.Enums;

namespace BravaTia.CloudBrokerAgent.Application.Workers
{
    public class PluginSyncStatusWorker : IPluginSyncStatusWorker
    {
        private readonly ISender _sender;

        public PluginSyncStatusWorker(ISender sender)
        {
            _sender = sender;
        }

        public Task SetUnknownStatusAsync(int credentialId, string message, CancellationToken cancellationToken)
        {
            return _sender.Send(new UpdateCredentialStatusCommand(credentialId, SyncStatus.Unknown, message),
                cancellationToken);
        }

        public Task SetErrorStatusAsync(int credentialId, string errorMessage, CancellationToken cancellationToken)
        {
            return _sender.Send(
                new UpdateCredentialStatusCommand(credentialId, SyncStatus.Error, errorMessage),
                cancellationToken);
        }

        public Task SetUpStatusAsync(int credentialId, string? message = null,
            CancellationToken cancellationToken = new())
        {
            // Only a null message gets the default text; an empty string is sent as is.
            message ??= "Sync completed successfully.";
            return _sender.Send(
                new UpdateCredentialStatusCommand(credentialId, SyncStatus.Up, message),
                cancellationToken);
        }

        public Task SetDisabledStatusAsync(int credentialId,
            string? message = null,
            CancellationToken cancellationToken = new())
        {
            message ??= "Sync is disabled for the credential.";
            return _sender.Send(
                new UpdateCredentialStatusCommand(credentialId, SyncStatus.NotMonitored, message),
                cancellationToken);
        }

        public Task SetStatusByServerStatusAsync(int credentialId, string serverStatus,
            string? message = null, CancellationToken cancellationToken = new())
        {
            var statusStr = serverStatus.ToLowerInvariant();
            // Because && binds tighter than ||, this reads as (non-empty and no "ok") or
            // "exception" or "error". Examples: "OK" gives Up, "" gives Up, "running" gives Error,
            // and "ok with errors" gives Error.
            var isError = !string.IsNullOrEmpty(statusStr) && !statusStr.Contains("ok") ||
                     statusStr.Contains("exception") || statusStr.Contains("error");
            // Without an explicit message, the original-case serverStatus text becomes the stored
            // message.
            message ??= serverStatus;
            if (!isError)
            {
                return SetUpStatusAsync(credentialId, message, cancellationToken);
            }

            return SetErrorStatusAsync(credentialId, message, cancellationToken);
        }
    }
}
