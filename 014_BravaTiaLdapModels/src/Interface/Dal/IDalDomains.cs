/*
 * Declares domain data access, mostly asynchronous, with one synchronous predicate check. Domains
 * are addressed by id, name or user name. The extended reads return LdapDomainExtended, or paged
 * DTO projections, instead of the base entity.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.DTOs.LdapDomains;
using BravaTia.Ldap.Models.Pagination;
using BravaTia.Ldap.Models.Response;

namespace BravaTia.Ldap.Models.Interface.Dal
{
    public interface IDalDomains
    {
        Task SaveDomainAsync(LdapDomain domain);
        Task<int> AddNewDomainAsync(LdapDomain domain);
        Task<IList<LdapDomain>> GetDomainsAsync(int domainId = 0);
        Task DeleteDomainsAsync(List<int> domainIds);
        Task DeleteDomainByIdAsync(int domainId);
        Task<LdapDomain> GetDomainAsync(int domainId);
        /// <summary>
        /// This paged read is filtered by an agentId, while the other reads are keyed on domain id
        /// or name.
        /// </summary>
        Task<PaginatedList<GetLdapDomainExtendedDto>> GetPaginatedLdapDomainExtendedDtos(PaginatedRequestParameters parameters, int agentId);
        Task<ICollection<LdapDomainExtended>> GetLdapDomainsExtended();
        Task<LdapDomainExtended> GetLdapDomainExtendedByIdAsync(int domainId);
        Task DeleteAllDomainsAsync();
        Task<LdapDomain> GetDomainByName(string domainName);
        bool Any(Expression<System.Func<LdapDomain, bool>> expression);
        Task<bool> DomainHasRelatedSyncsWithRunningJobs(int domainId);
        Task<IList<LdapDomain>> GetDomainsByUsername(string userName);
        /// <summary>
        /// The anonymized value comes from the caller rather than being produced by this contract.
        /// </summary>
        Task AnonymizeUserPasswordDomainAsync(string userName, string anonymizedValue);
    }
}
