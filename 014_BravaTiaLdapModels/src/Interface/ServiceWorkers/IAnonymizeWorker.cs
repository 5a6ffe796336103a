/*
 * Declares one asynchronous operation that takes an AnonymizeUserRequest and returns a
 * GenericResponse.
 */
using BravaTia.Ldap.Models.Request;
using BravaTia.Ldap.Models.Response;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Models.Interface.ServiceWorkers
{
    public interface IAnonymizeWorker
    {
        Task<GenericResponse> AnonymizeUserAsync(AnonymizeUserRequest request);
    }
}
