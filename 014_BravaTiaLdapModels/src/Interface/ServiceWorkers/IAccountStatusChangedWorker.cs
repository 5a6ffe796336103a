/*
 * Declares one asynchronous call that takes an account id string and yields a BaseResponse.
 */
using BravaTia.Ldap.Models.Response;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Models.Interface.ServiceWorkers
{
    public interface IAccountStatusChangedWorker
    {
        Task<BaseResponse> HandleAccountStatusChangedAsync(string accountId);
    }
}
