/*
 * Async contract that reads, writes and deletes the whole set of ProtectedCredentialData as one
 * unit, with writes taking the full list and returning a bool.
 */
using BravaTia.CloudBrokerAgent.Domain.Entities;

namespace BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Services;

public interface IProtectedDataService
{
    Task<List<ProtectedCredentialData>> GetProtectedDataAsync(CancellationToken cancellationToken = default);

    Task<bool> WriteProtectedDataAsync(List<ProtectedCredentialData> protectedCredentialDatas,
        CancellationToken cancellationToken = default);

    Task DeleteProtectedDataFileAsync(CancellationToken cancellationToken = default);
}
