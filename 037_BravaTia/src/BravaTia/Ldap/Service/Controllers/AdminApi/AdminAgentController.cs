/*
 * Exposes admin HTTP endpoints under api/admin/agents for listing, exporting, reading, updating
 * and deleting agent configurations, and every action carries the class-level
 * LdapServiceAuthorization attribute. Each action follows one path: an optional check through one
 * of the injected validators, a single call on IAgentConfigWorker, and then either a success
 * result (Ok, NoContent or an export file) or GetErrorResponse. GetErrorResponse is built from the
 * failed validation result or from the worker result whose HasError flag is set. The fields are
 * readonly and set only by the constructor, so requests share nothing but these injected
 * dependencies.
 */
using FluentValidation.Results;
using Microsoft.AspNetCore.Mvc;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Interface.AgentWorkers;
using BravaTia.Ldap.Models.Pagination;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Service.Authorization;
using BravaTia.Ldap.Service.Validators.Agents;
using BravaTia.Ldap.Service.Validators.Domains;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Service.Controllers.AdminApi
{
    /// <summary>
    /// Controller for managing agents
    /// </summary>
    [LdapServiceAuthorization]
    [Route($"api/admin/agents")]
    public class AdminAgentController : BaseController
    {
        private readonly IAgentConfigWorker _worker;
        /// <summary>
        /// Checks PATCH bodies against the route id, while _agentValidator handles the existence
        /// and delete checks that need awaiting.
        /// </summary>
        private readonly UpdateAgentValidator _validator;
        private readonly DomainValidator _domainValidator;
        private readonly AgentValidator _agentValidator;
        
        public AdminAgentController(IAgentConfigWorker worker, UpdateAgentValidator validator, DomainValidator domainValidator, AgentValidator agentValidator)
        {
            _worker = worker;
            _validator = validator;
            _domainValidator = domainValidator;
            _agentValidator = agentValidator;
        }
        
        /// <summary>
        /// GET all agents by domain with pagination (not with domain settings)
        /// </summary>
        /// <param name="domainId">The domain Id for agent</param>
        /// <param name="parameters">The pagination parameters</param>
        /// <returns></returns>
        [HttpGet]
        [ProducesResponseType(200, Type = typeof(PaginatedList<LdapAgentConfig>))]
        [ProducesResponseType(500, Type = typeof(ErrorResponse))]
        public async Task<IActionResult> GetAgentsListAsync([FromQuery] PaginatedRequestParameters parameters, [FromQuery] int domainId)
        {
            // domainId is a plain int bound from the query, so a request that omits it reaches the
            // worker with 0.
            var result = await _worker.GetPaginatedAgentsAsync(parameters, domainId);
            return result.HasError ?
                GetErrorResponse(result) :
                Ok(result.PaginatedAgents);
        }

        /// <summary>
        /// GET all agents by domain for export (not with domain settings)
        /// </summary>
        /// <param name="domainId">The domain Id for agent</param>
        /// <returns></returns>
        [HttpGet("export")]
        public async Task<IActionResult> GetAgentsListForExportAsync([FromQuery] int? domainId)
        {
            // The nullable id is validated as optional, and a failure is returned before the
            // worker is called.
            if (!_domainValidator.IsOptionalDomainIdValid(domainId, out var validationResult))
            {
                return GetErrorResponse(validationResult);
            }
            
            // GetValueOrDefault turns a null domainId into 0, the same value
            // GetAgentsWithoutPagination passes to GetAgentsAsync.
            var result = await _worker.GetAgentsAsync(domainId.GetValueOrDefault());
            
            // ToList copies the agents into a new list for the export helper, which also gets the
            // count and the name "Agents".
            return result.HasError 
                ? GetErrorResponse(result) 
                : this.GetExportFile(result.Agents.Count, result.Agents.ToList(), "Agents");
        }
        
        /// <summary>
        /// GET all agents by domain or all with no filters (not with domain settings)
        /// </summary>
        /// <returns></returns>
        [HttpGet("all")]
        [ProducesResponseType(200, Type = typeof(IList<LdapAgentConfig>))]
        [ProducesResponseType(500, Type = typeof(ErrorResponse))]
        public async Task<IActionResult> GetAgentsWithoutPagination()
        {
            var result = await _worker.GetAgentsAsync(0);
            return result.HasError ?
                GetErrorResponse(result):
                Ok(result.Agents);
        }

        /// <summary>
        /// The :int route constraint keeps non-numeric segments such as "export" or "all" from
        /// matching this action.
        /// </summary>
        [HttpGet("{agentId:int}")]
        public async Task<IActionResult> GetAgentById([FromRoute] int agentId)
        {
            // Validation is awaited before the worker call, so a failing id never reaches
            // GetAgentAsync.
            var agentValidation = await _agentValidator.IsAgentValidAsync(agentId);
            if (!agentValidation.IsValid)
            {
                return GetErrorResponse(agentValidation);
            }
            
            var result = await _worker.GetAgentAsync(agentId);
            
            return result.HasError 
                ? GetErrorResponse(result) 
                : Ok(result.Agent);
        }

        /// <summary>
        /// Update the agent configuration
        /// </summary>
        /// <param name="agentId">ID of the agent to update.</param>
        /// <param name="config">New agent configuration</param>
        /// <returns></returns>
        [HttpPatch("{agentId:int}")]
        [ProducesResponseType(204)]
        [ProducesResponseType(typeof(ErrorResponse), 400)]
        [ProducesResponseType(typeof(ErrorResponse), 404)]
        [ProducesResponseType(typeof(ErrorResponse), 409)]
        [ProducesResponseType(typeof(ErrorResponse), 500)]
        public async Task<IActionResult> UpdateAgentAsync([FromRoute] int agentId, [FromBody] BaseLdapAgentConfig config)
        {
            // The validator receives both the body and the route id, but the worker call below
            // receives only config, so agentId is used only during validation.
            if (!_validator.IsUpdateAgentValid(config, agentId, out var result))
            {
                return GetErrorResponse(result);
            }
            
            var errorResult = await _worker.UpdateAgentAsyncFromAdmin(config);
            
            return !errorResult.HasError ? 
                NoContent() : 
                GetErrorResponse(errorResult);
        }

        /// <summary>
        /// Delete a config
        /// </summary>
        /// <param name="agentId">ID of the agent to delete</param>
        /// <param name="newAgentId">ID of the agent to replace to</param>
        /// <returns></returns>
        [HttpDelete("{agentId:int}")]
        public async Task<IActionResult> DeleteAgentAsync([FromRoute] int agentId, [FromQuery] int newAgentId)
        {
            // newAgentId comes from the query and binds to 0 when it is absent, and the pair is
            // validated together before DeleteAgentAsync receives both ids.
            ValidationResult validationResult = await _agentValidator.IsDeleteAgentActionValid(agentId, newAgentId);
            if (!validationResult.IsValid)
            {
                return GetErrorResponse(validationResult);
            }
            
            var result = await _worker.DeleteAgentAsync(agentId, newAgentId);
            
            return !result.HasError ?
                NoContent():
                GetErrorResponse(result);
        }
    }
}
