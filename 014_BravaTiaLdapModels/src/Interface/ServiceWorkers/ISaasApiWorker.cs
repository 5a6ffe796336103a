using System.Collections.Generic;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Models.Interface.ServiceWorkers
{
    /// <summary>
    /// SaaS API calls made for a partner agent.
    /// </summary>
    public interface ISaasApiWorker
    {
        /// <summary>
        /// Retrieves the customer names associated with a partner agent.
        /// </summary>
        /// <returns></returns>
        Task<List<string>> GetCustomerNamesAsync();
    }
}
