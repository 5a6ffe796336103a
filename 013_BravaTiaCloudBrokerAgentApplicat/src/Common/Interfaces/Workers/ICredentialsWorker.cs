/*
 * Async worker contract that deletes stored credentials, either a single id or a batch of ids,
 * cancellable by token.
 */
namespace BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Workers;

public interface ICredentialsWorker
{
    Task DeleteCredentialByIdAsync(int credentialId, CancellationToken cancellationToken);
    Task DeleteCredentialsByIdsAsync(IEnumerable<int> credentialsIds, CancellationToken cancellationToken);
}
