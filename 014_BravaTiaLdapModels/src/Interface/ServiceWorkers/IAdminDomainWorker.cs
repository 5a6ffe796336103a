/*
 * Declares asynchronous domain operations over DTOs. Create and update return a BaseResponse.
 * Reads return an LdapDomainResponse, either paged by PaginatedRequestParameters and an agent id,
 * unpaged, or by id. Both deletes return a DeleteSyncsResponse.
 */
using BravaTia.Ldap.Models.DTOs.LdapDomains;
using BravaTia.Ldap.Models.Pagination;
using BravaTia.Ldap.Models.Response;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Models.Interface.ServiceWorkers
{
    public interface IAdminDomainWorker
    {
        Task<BaseResponse> CreateDomainAsync(CreateLdapDomainDto domainDto);
        Task<LdapDomainResponse> GetPaginatedDomainsAsync(PaginatedRequestParameters parameters, int agentId);
        Task<LdapDomainResponse> GetDomainsAsync();
        Task<BaseResponse> UpdateDomainAsync(UpdateLdapDomainDto domain);
        Task<DeleteSyncsResponse> DeleteLdapDomain(int domainId);
        /// <summary>
        /// Takes a list of ids despite the singular parameter name domainId.
        /// </summary>
        Task<DeleteSyncsResponse> DeleteLdapDomainsAsync(List<int> domainId);
        Task<LdapDomainResponse> GetDomainByIdAsync(int domainId);
        Task<IEnumerable<DomainSyncWithRunningJobDto>> GetRunningJobsByFilteredDomainIds(IEnumerable<int> domainIdsWithRunningJobs);
    }
}
