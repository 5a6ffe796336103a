/*
 * Exposes agent configuration over the agent API: a POST registers a new agent and a GET reads one
 * back by id. Each action runs its own validator first and only calls the config worker when
 * validation passes. Validation failures, and for the GET an error reported by the worker, become
 * error responses through base-controller helpers.
 */
using Microsoft.AspNetCore.Mvc;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Interface.AgentWorkers;
using BravaTia.Ldap.Models.Response;
using FluentValidation.Results;
using BravaTia.Ldap.Service.Authorization;
using BravaTia.Ldap.Service.Validators.Agents;

namespace BravaTia.Ldap.Service.Controllers.AgentApi;

[LdapServiceAuthorization]
public class AgentConfigController : BaseController
{
    private readonly IAgentConfigWorker _worker;

    private readonly CreateLdapAgentValidator _createLdapAgentValidator;

    private readonly GetAgentValidator _getAgentValidator;

    public AgentConfigController(IAgentConfigWorker worker, CreateLdapAgentValidator createLdapAgentValidator,
        GetAgentValidator getAgentValidator)
    {
        _worker = worker;
        _createLdapAgentValidator = createLdapAgentValidator;
        _getAgentValidator = getAgentValidator;
    }

    /// <summary>
    /// Registers the new agent asynchronous.
    /// </summary>
    /// <param name="agent">The agent.</param>

    [Route("api/agent/config")]
    [HttpPost]
    public async Task<BaseResponse> SaveAgentAsync(LdapAgentConfig agent)
    {
        try
        {
            // An invalid config returns an error response built from the validation result and
            // never reaches RegisterNewAgentAsync.
            if (!_createLdapAgentValidator.IsLdapAgentConfigValid(agent, out var validationResult))
                return GetErrorBaseResponseFromValidationResult(validationResult);
            return await _worker.RegisterNewAgentAsync(agent);
        }
        catch (Exception e)
        {
            // The exception is written to the console and then rethrown with its original stack
            // trace, so the caller still sees the failure.
            Console.WriteLine(e);
            throw;
        }
    }
    
    /// <summary>
    /// Gets the agent asynchronous.
    /// </summary>
    /// <param name="agentId">The agent unique Id.</param>
    [Route("api/agent/config/{agentId:int=0}")]
    [HttpGet]
    public async Task<IActionResult> GetAgentAsync(int agentId)
    {
        // Because of the route default, a request without an id arrives here as 0; whether 0 is
        // accepted is up to the validator.
        if (!_getAgentValidator.IsAgentIdValid(agentId, out var validationResult))
            return GetErrorResponse(validationResult);
        
        var response = await _worker.GetAgentAsync(agentId);
        return response.HasError
            ? GetErrorResponse(response)
            : Ok(response);
    }
}
