/*
 * Declares one asynchronous call that takes an account id and a flag for clearing entity
 * relations.
 */
using BravaTia.Ldap.Models.Response;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Models.Interface.ServiceWorkers
{
    public interface IProductActivationWorker
    {
        Task<BaseResponse> HandleProductActivationRequestAsync(string accountId, bool clearEntitiesRelations);
    }
}
