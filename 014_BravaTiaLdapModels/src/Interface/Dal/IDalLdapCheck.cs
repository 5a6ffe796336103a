/*
 * Declares storage for two kinds of checks, LdapCheck requests with their results and
 * CheckLdapDomain entries. Each kind has a save returning an int, a per-agent read, a list save
 * for the checked results, and deletes.
 */
using BravaTia.Ldap.Models.Class;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Models.Interface.Dal;

public interface IDalLdapCheck
{
    Task<IList<LdapCheck>> GetCheckRequestsAsync(int agentId = 0);
    Task<int> SaveLdapCheckRequestAsync(LdapCheck checkRequest);
    Task SaveLdapPathCheckResult(IList<LdapCheck> checkResultItems);
    /// <summary>
    /// This read and DeleteExpiredLdapChecksAsync both take the expiry in seconds from the caller
    /// rather than reading it from configuration.
    /// </summary>
    Task<LdapCheck> GetLdapCheckResultAsync(LdapCheck checkData, int expSeconds);
    Task DeleteCheckResultAsync(LdapCheck checkData);
    Task DeleteExpiredLdapChecksAsync(int expSeconds);
    Task<int> SaveDomainToCheckAsync(CheckLdapDomain domain);
    Task<IList<CheckLdapDomain>> GetDomainsToCheckAsync(int agentId);
    Task SaveCheckedDomainsAsync(IList<CheckLdapDomain> checkedDomains);
    Task<CheckLdapDomain> GetCheckedDomainAsync(int domainId);
    Task DeleteCheckDomainAsync(CheckLdapDomain domain);
    Task DeleteLdapCheckByDomainId(int domainId);
}
