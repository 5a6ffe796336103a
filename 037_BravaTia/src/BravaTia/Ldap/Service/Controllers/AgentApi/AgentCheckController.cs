using Microsoft.AspNetCore.Mvc;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Service.Authorization;
using BravaTia.Ldap.Service.Validators;
using BravaTia.Ldap.Service.Validators.Agents;

namespace BravaTia.Ldap.Service.Controllers.AgentApi;

[LdapServiceAuthorization]
[Route("api/agents/check")]
public class AgentCheckController : BaseController
{
    private readonly ILdapCheckWorker _worker;

    private readonly AgentValidator _agentValidator;

    private readonly LdapCheckResponseValidator _ldapCheckResponseValidator;

    public AgentCheckController(ILdapCheckWorker worker, AgentValidator agentValidator, LdapCheckResponseValidator ldapCheckResponseValidator)
    {
        _worker = worker;
        _agentValidator = agentValidator;
        _ldapCheckResponseValidator = ldapCheckResponseValidator;
    }

    /// <summary>
    /// Gets the ldap items to check for a specific <paramref name="agentId"/>
    /// </summary>
    /// <param name="agentId">The agent unique Id.</param>
    /// <returns>
    ///     <see cref="LdapCheckResponse"/>
    /// </returns>
    [HttpGet]
    [Route("{agentId:int}")]
    [ProducesResponseType(typeof(LdapCheckResponse), 200)]
    [ProducesResponseType(typeof(LdapCheckResponse), 404)]
    [ProducesResponseType(typeof(LdapCheckResponse), 409)]
    public async Task<LdapCheckResponse> GetItemsToCheckAsync([FromRoute]int agentId)
    {
        var validationResult = await _agentValidator.IsAgentValidAsync(agentId);
        if (!validationResult.IsValid)
            return  _ldapCheckResponseValidator.InvalidAgentLdapCheckResponse(Response, validationResult);
        return await _worker.GetLdapCheckRequests(agentId);
    }

    /// <summary>
    /// Saves the ldap check results.
    /// </summary>
    /// <param name="checkResult">The check result.</param>

    [HttpPost]
    [Route("result/items")]
    public async Task<BaseResponse> SaveLdapPathCheckResult(LdapCheckResponse checkResult) =>
        await _worker.SaveLdapPathCheckResult(checkResult);
    
    /// <summary>
    /// Saves the ldap domain check results.
    /// </summary>
    /// <param name="checkResult">The check result.</param>
    [HttpPost]
    [Route("result/domains")]
    public async Task<BaseResponse> CheckLdapResultDomains(LdapCheckResponse checkResult) =>
       await _worker.SaveLdapDomainCheckResult(checkResult);

}
