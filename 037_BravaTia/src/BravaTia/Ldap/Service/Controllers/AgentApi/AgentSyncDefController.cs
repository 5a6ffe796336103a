/*
 * Serves an agent its sync definitions and tells it whether a definition has running jobs. The
 * agent id comes from the class-level route, so every action here is scoped to one agent and
 * receives it as a route value. The first action builds a filter for the worker; the second
 * validates the agent and definition id pair before asking the worker.
 */
using Microsoft.AspNetCore.Mvc;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Models.SyncDefinition;
using BravaTia.Ldap.Service.Authorization;
using BravaTia.Ldap.Service.Validators;

namespace BravaTia.Ldap.Service.Controllers.AgentApi;

[LdapServiceAuthorization]
[Route("api/agent/{agentId:int}/syncDef")]
public class AgentSyncDefController : BaseController
{
    private readonly ISyncDefWorker _worker;
    private readonly AgentSyncDefRunningJobValidator _agentSyncDefRunningJobValidator;

    public AgentSyncDefController(ISyncDefWorker worker, AgentSyncDefRunningJobValidator agentSyncDefRunningJobValidator)
    {
        _worker = worker;
        _agentSyncDefRunningJobValidator = agentSyncDefRunningJobValidator;
    }

    /// <summary>
    /// Gets the synchronize definition.
    /// </summary>
    /// <param name="agentId">The agent unique Id.</param>

    [HttpGet]
    public async Task<SyncDefListResponse> GetSyncDefAsync([FromRoute]int agentId)
    {
        // Only the agent id is set on the config, so the filter selects this agent's definitions,
        // and only the enabled ones.
        var filter = new SyncDefFilter
        {
            Agent = new LdapAgentConfig { AgentId = agentId },
            Enabled = true
        };
        return await _worker.GetSyncDef(filter);
    }
    
    /// <summary>
    /// Checks the running jobs of the synchronize definition.
    /// </summary>
    /// <param name="agentId">The agent unique Id.</param>
    /// <param name="syncDefId">The sync definition unique Id.</param>
    [HttpGet]
    [Route("{syncDefId:int}/runningJobs")]
    [ProducesResponseType(typeof(GenericResponse), 200)]
    [ProducesResponseType(typeof(GenericResponse), 404)]
    public async Task<GenericResponse> CheckJobsForSyncDef(
        [FromRoute] int agentId, [FromRoute] int syncDefId)
    {
        if (!_agentSyncDefRunningJobValidator.IsDtoValid(agentId, syncDefId, out var errorResponse))
        {
            // The HTTP status is set from the error response before it is returned, so the agent
            // sees the error code as well as the body instead of the response keeping its default
            // status.
            Response.StatusCode = (int)errorResponse.ErrorStatusCode;
            return errorResponse;
        }
        
        return await _worker.CheckRunningJobs(syncDefId, agentId);
    }
}
