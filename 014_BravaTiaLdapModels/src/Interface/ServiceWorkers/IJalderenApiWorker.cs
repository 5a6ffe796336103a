using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.DTOs.LdapServiceConfigs;
using BravaTia.Ldap.Models.Request;
using BravaTia.Ldap.Models.Response;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Models.Interface.ServiceWorkers
{
    /// <summary>
    /// Outbound calls to JALDEREN, both on-premises and cloud.
    /// </summary>
    public interface IJalderenApiWorker
    {
        /// <summary>
        /// Retrieves the active users from JALDEREN.
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        Task<List<string>> GetActiveObjectsAsync(JalderenActiveObjectsRequest request);

        /// <summary>
        /// Notifies JALDEREN about completed LDAP scan.
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        Task<BaseResponse> SaveStructureResultAsync(StructureResultRequest request);

        /// <summary>
        /// Notifies JALDEREN Cloud about completed LDAP scan.
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        Task<BaseResponse> SaveStructureResultCloudAsync(StructureResultRequest request,
            string jalderenUrl, string accessToken);

        /// <summary>
        /// Performs request to JALDEREN with service parameters to test connection.
        /// </summary>
        /// <param name="jalderenUrl"></param>
        /// <param name="guid"></param>
        /// <returns></returns>
        Task<JalderenTestConnectionResponse> TestConnectionAsync(string jalderenUrl, string guid);
        /// <summary>
        /// Approves the service information at JALDEREN with given certificate.
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        Task<GenericResponse> ApproveLdapService(LdapServiceApproveRequest request, LdapServiceConfig config = null);
        /// <summary>
        /// Check for a changed DSS guid at JALDEREN.
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        Task<DssChangedResponse> GetCurrentApprovedDssGuidFromJalderen(JalderenConnectionServiceConfigDto dto);
    }
}
