/*
 * Serves dropdown lists under api/admin/dropdown-values, behind LdapServiceAuthorization. Each
 * action asks the shared worker for a list and picks the source entity and the item DTO through
 * the two generic arguments of GetDropdownValueListAsync. It returns the list with 200 on success,
 * or passes the whole worker response to GetErrorResponse when HasError is set. The agent action
 * first builds a filter from an optional status in the query string.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using BravaTia.Ldap.Models.DTOs.DbProjections.DropdownValues;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Models.SyncDefinition;
using BravaTia.Ldap.Service.Authorization;

namespace BravaTia.Ldap.Service.Controllers
{
    [LdapServiceAuthorization]
    [Route("api/admin/dropdown-values")]
    public class DropdownValuesController : BaseController
    {
        private readonly IDropdownValuesWorker _dropdownValuesWorker;

        public DropdownValuesController(IDropdownValuesWorker dropdownValuesWorker)
        {
            _dropdownValuesWorker = dropdownValuesWorker;
        }

        [HttpGet]
        [Route("sync-def")]
        [ProducesResponseType(typeof(IList<SyncDefDropdownValuesDto>), 200)]
        [ProducesResponseType(typeof(ErrorResponse), 500)]
        public async Task<IActionResult> GetSyncDefDropdownValues()
        {
            // SyncDef is the source entity and SyncDefDropdownValuesDto the item shape, and no
            // filter is passed.
            var syncDefDropdownValuesResponse =
                await _dropdownValuesWorker.GetDropdownValueListAsync<SyncDef, SyncDefDropdownValuesDto>();

            return syncDefDropdownValuesResponse.HasError ?
                GetErrorResponse(syncDefDropdownValuesResponse) :
                Ok(syncDefDropdownValuesResponse.DropdownValues);
        }

        [HttpGet]
        [Route("domain")]
        [ProducesResponseType(typeof(IList<DomainDropdownValuesDto>), 200)]
        [ProducesResponseType(typeof(ErrorResponse), 500)]
        public async Task<IActionResult> GetDomainDropdownValues()
        {
            // Same flow as above, with LdapDomain as the source entity.
            var domainDropdownValuesResponse =
                await _dropdownValuesWorker.GetDropdownValueListAsync<Models.Class.LdapDomain, DomainDropdownValuesDto>();

            return domainDropdownValuesResponse.HasError ?
                GetErrorResponse(domainDropdownValuesResponse) :
                Ok(domainDropdownValuesResponse.DropdownValues);
        }

        [HttpGet]
        [Route("agent")]
        [ProducesResponseType(typeof(IList<AgentDropdownValuesDto>), 200)]
        [ProducesResponseType(typeof(ErrorResponse), 500)]
        public async Task<IActionResult> GetAgentDropdownValues([FromQuery] AgentStatus? agentStatus)
        {
            // agentStatus is nullable, so a request without an agentStatus query value passes null
            // to the filter builder, and the worker decides what that filter matches.
            var agentFilter = _dropdownValuesWorker.CreateAgentDropdownFilter(agentStatus);

            var syncDefDropdownValuesResponse =
                await _dropdownValuesWorker.GetDropdownValueListAsync<Models.Config.LdapAgentConfig, AgentDropdownValuesDto>(agentFilter);

            return syncDefDropdownValuesResponse.HasError ?
                GetErrorResponse(syncDefDropdownValuesResponse) :
                Ok(syncDefDropdownValuesResponse.DropdownValues);
        }
    }
}
