/*
 * Handles a MediatR request that replaces the stored listed-tenants data for a credential and
 * publishes an asset event when the tenant lists change. Handle reads the current data from the
 * persistor and compares it with the incoming data in AreEqual. If they differ, it writes the new
 * data. It then asks AreListsChanged, which ignores the flag and credential id, whether to
 * publish. So a change that touches only IsSynchronizationInProcess is saved without an event.
 */
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using MediatR;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.UpdateListedTenantsDataByCredentialId;

public record UpdateListedTenantsDataByCredentialId(int CredentialId, ListedTenantsData ListedTenantsData) : IRequest;

public class UpdateListedTenantsDataByCredentialIdHandler : IRequestHandler<UpdateListedTenantsDataByCredentialId>
{
    private readonly IPersistorService _persistorService;
    private readonly Common.Interfaces.Workers.IAssetManagementEventsWorker _assetManagementEventsWorker;

    public UpdateListedTenantsDataByCredentialIdHandler(IPersistorService persistorService, Common.Interfaces.Workers.IAssetManagementEventsWorker assetManagementEventsWorker)
    {
        _persistorService = persistorService;
        _assetManagementEventsWorker = assetManagementEventsWorker;
    }

    public async Task Handle(UpdateListedTenantsDataByCredentialId request, CancellationToken cancellationToken)
    {
        var oldListedTenantsData = _persistorService.GetListedTenantsDataByCredentialId(request.CredentialId);
        var areEqual = AreEqual(oldListedTenantsData, request.ListedTenantsData);

        if (!areEqual)
        {
            // The write happens before the publish, so if publishing throws, the new data is
            // already stored.
            _persistorService.UpdateListedTenantsDataByCredentialId(request.CredentialId, request.ListedTenantsData);

            if (AreListsChanged(oldListedTenantsData, request.ListedTenantsData))
            {
                // Publish only if the tenant lists were changed.
                await _assetManagementEventsWorker.PublishAssetEventAsync(cancellationToken);
                return;
            }
        }
    }

    private static bool AreEqual(ListedTenantsData? oldData, ListedTenantsData? newData)
    {
        // Both null counts as equal, so nothing is written or published.
        if (ReferenceEquals(oldData, newData))
            return true;

        if (oldData is null || newData is null)
            return false;

        // The flag and id are compared here, so a change to either one still causes a write, even
        // when no event follows.
        if (oldData.IsSynchronizationInProcess != newData.IsSynchronizationInProcess) return false;
        if (oldData.CredentialId != newData.CredentialId) return false;

        // A null list is treated as empty, so null and an empty list count as equal.
        var oldAvail = oldData.AvailableTenantData ?? new List<string>();
        var newAvail = newData.AvailableTenantData ?? new List<string>();
        if (!SequenceSetEqual(oldAvail, newAvail)) return false;

        var oldWhite = oldData.WhiteListedTenantData ?? new List<string>();
        var newWhite = newData.WhiteListedTenantData ?? new List<string>();
        if (!SequenceSetEqual(oldWhite, newWhite)) return false;

        return true;
    }

    /// <summary>
    /// Checks the counts, sorts both lists ordinally and compares them by position, so order is
    /// ignored but duplicates and case matter: ["b","a"] vs ["a","b"] gives true, while ["a","a"]
    /// vs ["a","b"] gives false.
    /// </summary>
    private static bool SequenceSetEqual(IList<string> a, IList<string> b)
    {
        if (a.Count != b.Count) return false;

        var aArr = a.OrderBy(x => x, StringComparer.Ordinal).ToArray();
        var bArr = b.OrderBy(x => x, StringComparer.Ordinal).ToArray();

        // True when no position differs; two empty lists give true.
        return !aArr.Where((t, i) => !string.Equals(t, bArr[i], StringComparison.Ordinal)).Any();
    }

    /// <returns>true if the available or the white-listed tenant lists differ,
    /// regardless of item order.</returns>
    private static bool AreListsChanged(ListedTenantsData? oldData, ListedTenantsData? newData)
    {
        // if one of the data objects is null, treat as different
        if (oldData is null || newData is null)
        {
            return true;
        }

        // Nulls become empty lists, as in AreEqual, so both checks judge the lists the same way.
        var oldAvail = oldData.AvailableTenantData ?? [];
        var newAvail = newData.AvailableTenantData ?? [];
        if (!SequenceSetEqual(oldAvail, newAvail)) return true;

        var oldWhite = oldData.WhiteListedTenantData ?? [];
        var newWhite = newData.WhiteListedTenantData ?? [];
        if (!SequenceSetEqual(oldWhite, newWhite)) return true;

        return false;
    }
}
