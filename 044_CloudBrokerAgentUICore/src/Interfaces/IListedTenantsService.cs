using BravaTia.CloudBrokerAgent.Domain.Entities;

namespace CloudBrokerAgentUI.Core.Interfaces;

public interface IListedTenantsService
{
    /// <summary>
    /// Retrieves the listed tenants data associated with the specified credential ID.
    /// </summary>
    /// <param name="credentialId">The unique identifier of the credential for which to fetch tenant data. Must be a valid, existing credential 
    /// ID.</param>
    /// <returns>A ListedTenantsData object containing tenant information for the specified credential. Returns null if no tenants
    /// are found.</returns>
    Task<ListedTenantsData> GetListedTenantsDataByCredentialId(int credentialId);

    /// <summary>
    /// Imports listed tenants data for the specified credential ID asynchronously.
    /// </summary>
    /// <param name="credentialId">The unique identifier of the credential for which to import listed tenants data.</param>
    /// <returns>A task that represents the asynchronous import operation. The task result contains the imported listed tenants
    /// data.</returns>
    Task<ListedTenantsData> ImportListedTenantsDataByCredentialId(int credentialId);

    /// <summary>
    /// Updates the list of whitelisted tenants associated with a specific credential ID.
    /// </summary>
    /// <remarks>This operation modifies the whitelisted tenant data for the specified credential. Ensure that
    /// the credential ID is valid and that the provided collection reflects all desired whitelisted tenants.</remarks>
    /// <param name="credentialId">The unique identifier of the credential for which to update whitelisted tenant data.</param>
    /// <param name="whiteListedData">A collection of tenant identifiers to be added to the whitelist for the specified credential.</param>
    /// <returns>A task that represents the asynchronous update operation.</returns>
    Task UpdateListedTenantsDataByCredentialId(int credentialId, IList<string> whiteListedData);
}
