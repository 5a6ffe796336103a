/*
 * Exposes PATCH api/anonymize/user behind LdapServiceAuthorization. It passes the request to the
 * injected anonymize worker and returns the worker's GenericResponse unchanged, with no validation
 * or status mapping of its own.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.Request;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Service.Authorization;

namespace BravaTia.Ldap.Service.Controllers
{
    [LdapServiceAuthorization]
    public class AnonymizeController : BaseController
    {
        private readonly IAnonymizeWorker _worker;

        public AnonymizeController(IAnonymizeWorker worker)
        {
            _worker = worker;
        }

        [HttpPatch]
        [Route("api/anonymize/user")]
        public async Task<GenericResponse> AnonymizeUser(AnonymizeUserRequest anonymizeUserRequest)
        { 
            return await _worker.AnonymizeUserAsync(anonymizeUserRequest);
        }
    }
}
