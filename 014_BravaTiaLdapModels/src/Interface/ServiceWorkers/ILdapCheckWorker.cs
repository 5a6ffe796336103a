using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.DTOs.LdapDomains;
using BravaTia.Ldap.Models.Response;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Models.Interface.ServiceWorkers
{
    /// <summary>
    /// LDAP path and domain connectivity checks. Agents pull the check requests and then post the
    /// results back.
    /// </summary>
    public interface ILdapCheckWorker
    {
        /// <summary>
        /// Retrieves LDAP paths to check for an agent.
        /// </summary>
        /// <param name="agentId"></param>
        /// <returns></returns>
        Task<LdapCheckResponse> GetLdapCheckRequests(int agentId);
        /// <summary>
        /// Saves an LDAP path check result to an agent.
        /// </summary>
        /// <param name="checkResult"></param>
        /// <returns></returns>
        Task<BaseResponse> SaveLdapPathCheckResult(LdapCheckResponse checkResult);
        /// <summary>
        /// JALDEREN Central API checks an LDAP path.
        /// </summary>
        /// <param name="checkRequest"></param>
        /// <returns></returns>
        Task<LdapCheckResponse> LdapCheckRequestAsync(LdapCheck checkRequest);
        /// <summary>
        /// Tests LDAP domains for connectivity.
        /// </summary>
        /// <param name="checkDomainDto"></param>
        /// <returns></returns>
        Task<GenericResponse> CheckDomainAsync(CheckLdapDomainDto checkDomainDto);
        /// <summary>
        /// Saves an LDAP domain check result to a domain.
        /// </summary>
        /// <param name="checkResult"></param>
        /// <returns></returns>
        Task<BaseResponse> SaveLdapDomainCheckResult(LdapCheckResponse checkResult);
    }
}
