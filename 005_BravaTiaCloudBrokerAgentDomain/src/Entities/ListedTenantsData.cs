/*
 * Stored tenant lists for one credential, holding available tenants, whitelisted tenants and a
 * flag that marks a synchronization in progress.
 */
namespace BravaTia.CloudBrokerAgent.Domain.Entities;

public class ListedTenantsData : BaseEntityExt
{
    public const string          CollectionName = "WhiteListData";
    public bool                  IsSynchronizationInProcess { get; set; }
    public int                   CredentialId               { get; set; }
    public IList<string> AvailableTenantData        { get; set; } = new List<string>();
    public IList<string> WhiteListedTenantData      { get; set; } = new List<string>();

    /// <summary>
    /// Keeps the text before the first hyphen of each entry, so "abc-123-x" becomes "abc", and an
    /// entry without a hyphen is kept whole. It is recomputed on every read.
    /// </summary>
    public List<string> WhiteListedTenantContextId => WhiteListedTenantData.Select(tenant => tenant.Split('-')[0])
                                                                            .ToList();

    public List<string> AvailableTenantsContextId => AvailableTenantData.Select(tenant => tenant.Split('-')[0])
                                                                        .ToList();
}
