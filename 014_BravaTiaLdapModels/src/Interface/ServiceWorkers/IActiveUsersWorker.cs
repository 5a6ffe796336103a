/*
 * Declares one asynchronous lookup that takes a force-refresh flag and an ActiveObjectType and
 * returns a JalderenActiveObjectsResponse.
 */
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Response;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Models.Interface.ServiceWorkers
{
    public interface IActiveUsersWorker
    {
        Task<JalderenActiveObjectsResponse> GetActiveObjectsAsync(bool forceRefresh, ActiveObjectType type);
    }
}
