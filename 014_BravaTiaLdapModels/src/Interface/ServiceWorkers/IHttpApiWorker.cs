/*
 * Declares outbound asynchronous calls: token retrieval, cloud customer, master id and product
 * queries, an account patch that reports its outcome as a bool, and lookups of the server URL and
 * security properties. Two further calls take a URL string, one for active users and one for a
 * connectivity check.
 */
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Response;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Models.Interface.ServiceWorkers
{
    public interface IHttpApiWorker
    {
        /// <summary>
        /// The customer name defaults to an empty string, so callers may omit it.
        /// </summary>
        Task<string> GetTokenFromSecurityService(string saasCustomerName = "");
        Task<CustomersResponseInfo> GetCloudCustomerNamesAsync();
        Task<MasterIdResponse> GetCloudMasterIdsByProductAsync(int productId);
        Task<ActiveProductsResponse> GetCloudActivatedProductsByMasterIdAsync(string masterId);
        Task<bool> PatchCloudAccountAsync(CloudAccount cloudAccount);
        Task<string> GetServerUrlFromCloudAsync(string accessToken, string urlString, string saasCustomerName);
        Task<SecurityUrlResponse> GetSecurityPropertiesAsync(string urlString);
        Task<List<string>> GetActiveUsersUgs(string urlString);
        Task<bool> CheckConnectivityUgs(string urlString);
    }
}
