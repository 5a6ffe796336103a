using Microsoft.AspNetCore.Mvc;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Service.Authorization;

namespace BravaTia.Ldap.Service.Controllers.AgentApi;

[LdapServiceAuthorization]
public class AgentActiveObjectsController : BaseController
{
    private readonly IActiveUsersWorker _worker;

    public AgentActiveObjectsController(IActiveUsersWorker worker)
    {
        _worker = worker;
    }

    /// <summary>
    /// Perform an active objects request to the LDAP server
    /// </summary>
    /// <param name="objectType">"users" for users, anything else for computers.</param>
    /// <param name="forceRefresh">Set to a non-zero value to force a refresh</param>
    [Route("api/agent/active/{objectType}/{forceRefresh:int=0}")]
    [HttpGet]
    public async Task<JalderenActiveObjectsResponse> GetActiveUsersAsync(string objectType, int forceRefresh) =>
        await _worker.GetActiveObjectsAsync(forceRefresh != 0, 
            string.Equals(objectType, "users", StringComparison.OrdinalIgnoreCase)
                ? ActiveObjectType.Users
                : ActiveObjectType.Computers);
}
