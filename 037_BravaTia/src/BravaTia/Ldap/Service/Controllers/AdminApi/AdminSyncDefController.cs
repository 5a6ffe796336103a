/*
 * Serves the admin HTTP endpoints for sync definitions under api/admin/syncDef: a filtered and
 * paged list, a full list, a file export, fetch by id, create, update, single and bulk delete, a
 * name check, agent assignment, reset and stop. Most actions follow the same path: a validator
 * checks the route, query or body input, and any failure goes back through GetErrorResponse before
 * any worker is called. A worker then does the work, and its HasError flag chooses between the
 * success result and GetErrorResponse. ISyncDefWorker handles nearly everything, while stopping
 * goes to ISyncJobWorker once ISyncDefWorker reports a job for that sync. Create and update also
 * read a migration flag from the current service config before they reach the worker.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using FluentValidation.Results;
using Microsoft.AspNetCore.Mvc;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.DTOs.SyncDefinitions;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.Pagination;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Service.Authorization;
using BravaTia.Ldap.Service.Validators.SyncDefinitions;

namespace BravaTia.Ldap.Service.Controllers.AdminApi
{
    /// <summary>
    /// The class-level authorization attribute covers every action below, because none of them
    /// declares its own.
    /// </summary>
    [LdapServiceAuthorization]
    [Route("api/admin/syncDef")]
    public class AdminSyncDefController : BaseController
    {
        private readonly ISyncDefWorker _worker;
        private readonly CreateSyncDefDtoValidator _createSyncDefValidator;
        private readonly UpdateSyncValidator _updateValidator;
        private readonly SyncDefFilterDtoValidator _syncDefFilterDtoValidator;
        private readonly DeleteAndResetSyncValidator _deleteAndResetSyncValidator;
        /// <summary>
        /// Create and update read .Config on each request instead of keeping a copy, so they see
        /// the config value at the time of the call.
        /// </summary>
        private readonly ILdapServiceConfigFactory _ldapServiceConfigFactory;
        /// <summary>
        /// Only StopSync uses this worker; every other action goes through _worker.
        /// </summary>
        private readonly ISyncJobWorker _jobworker;

        public AdminSyncDefController(
            ISyncDefWorker worker,
            CreateSyncDefDtoValidator createSyncDefValidator,
            UpdateSyncValidator updateValidator,
            SyncDefFilterDtoValidator syncDefFilterDtoValidator, 
            DeleteAndResetSyncValidator deleteAndResetSyncValidator,
            ILdapServiceConfigFactory ldapServiceConfigFactory,
            ISyncJobWorker jobworker
        )
        {
            _worker = worker;
            _createSyncDefValidator = createSyncDefValidator;
            _updateValidator = updateValidator;
            _syncDefFilterDtoValidator = syncDefFilterDtoValidator;
            _deleteAndResetSyncValidator = deleteAndResetSyncValidator;
            _ldapServiceConfigFactory = ldapServiceConfigFactory;
            _jobworker = jobworker;
        }
        
        [HttpGet]
        [ProducesResponseType(200, Type = typeof(PaginatedList<GetSyncDefDto>))]
        [ProducesResponseType(404, Type = typeof(ErrorResponse))]
        [ProducesResponseType(500, Type = typeof(ErrorResponse))]
        public async Task<IActionResult> GetAllSyncDefsFiltered([FromQuery] SyncDefFilterDto syncDefFilterDto, [FromQuery] PaginatedRequestParameters parameters)
        {
            // The validator reports through an out parameter, and a failed check returns before
            // any worker call, so invalid filters never reach the query.
            if (!_syncDefFilterDtoValidator.IsSyncDefFilterValid(syncDefFilterDto, out var validationResult))
                return GetErrorResponse(validationResult);

            var response = await _worker.GetPaginatedSyncDefinitions(syncDefFilterDto, parameters);
            // The property pattern is false both for a null response and for HasError true, so
            // either case falls through to GetErrorResponse; on success only the PaginatedItems
            // page is returned.
            return response is { HasError: false } ? Ok(response.PaginatedItems) : GetErrorResponse(response);
        }
        
        [HttpGet("export")]
        [ProducesResponseType(200, Type = typeof(FileStreamResult))]
        [ProducesResponseType(404, Type = typeof(ErrorResponse))]
        [ProducesResponseType(500, Type = typeof(ErrorResponse))]
        public async Task<IActionResult> GetSyncDefListForExportAsync()
        {
            // The same worker call serves both this export and GetSyncDefsWithoutPagination.
            // Passing true here goes with reading ExportItemDtos, while the unpaged list passes
            // false and reads ItemDtos.
            var response = await _worker.GetSyncDefObjList(true);
            // GetExportFile receives the item count, the export items and "Syncs" for naming the
            // file, and the result is returned as a file.
            return response is { HasError: false } 
                ? GetExportFile<ExportSyncDefDto>(response.ExportItemDtos.Count, response.ExportItemDtos, "Syncs") 
                : GetErrorResponse(response);
        }

        [HttpGet("all")]
        [ProducesResponseType(200, Type = typeof(IList<GetSyncDefDto>))]
        [ProducesResponseType(500, Type = typeof(ErrorResponse))]
        public async Task<IActionResult> GetSyncDefsWithoutPagination()
        {
            var response = await _worker.GetSyncDefObjList(false);
            return response is { HasError: false } ? Ok(response.ItemDtos) : GetErrorResponse(response);
        }

        [HttpGet("{syncId:int}")]
        [ProducesResponseType(200, Type = typeof(GetSyncDefDto))]
        [ProducesResponseType(404, Type = typeof(ErrorResponse))]
        [ProducesResponseType(500, Type = typeof(ErrorResponse))]
        public async Task<IActionResult> GetSyncDefById([FromRoute] int syncId)
        {
            // This overload checks only the id. The :int route constraint already rejects
            // non-integer segments before this action is matched.
            if (!_syncDefFilterDtoValidator.IsSyncDefFilterValid(syncId, out var validationResult))
                return GetErrorResponse(validationResult);

            var response = await _worker.GetSyncDefById(syncId);
            return response is { HasError: false } ? Ok(response.Sync) : GetErrorResponse(response);
        }

        [HttpPost]
        [ProducesResponseType(201, Type = typeof(int))]
        [ProducesResponseType(400, Type = typeof(ErrorResponse))]
        [ProducesResponseType(404, Type = typeof(ErrorResponse))]
        [ProducesResponseType(409, Type = typeof(ErrorResponse))]
        public async Task<IActionResult> SaveSyncDef([FromBody] CreateSyncDefDto syncDefDto)
        {
            if (!_createSyncDefValidator.IsCreateSyncDtoValid(syncDefDto, out var validationResult))
                return GetErrorResponse(validationResult);
            
            // Creation is refused while the config still flags RequiredJalderenMigration; the update
            // endpoint applies the same gate.
            if(_ldapServiceConfigFactory.Config.RequiredJalderenMigration)
                return ErrorResponse("Sync Definition can't be created while data migration is not done");

            // On success IntVal carries the new definition's id, which is used for both the
            // Location header and the body. For example, IntVal 42 gives a 201 with location
            // api/admin/syncDef/42 and body 42.
            var response = await _worker.CreateSyncDef(syncDefDto);
            return response is { HasError: false } ? 
                Created($"api/admin/syncDef/{response.IntVal}", response.IntVal) : 
                GetErrorResponse(response);
        }

        [HttpPatch]
        [ProducesResponseType(204)]
        [ProducesResponseType(400, Type = typeof(ErrorResponse))]
        [ProducesResponseType(404, Type = typeof(ErrorResponse))]
        [ProducesResponseType(409, Type = typeof(ErrorResponse))]
        public async Task<IActionResult> UpdateSyncDef([FromBody] UpdateSyncDefDto syncDto)
        {
            // Validation runs before the migration gate, so an invalid body reports its validation
            // errors even while migration is still pending.
            var validationResult = await _updateValidator.IsUpdateSyncDefDtoValidAsync(syncDto);
            if (!validationResult.IsValid)
                return GetErrorResponse(validationResult);
            
            if(_ldapServiceConfigFactory.Config.RequiredJalderenMigration)
                return ErrorResponse("Sync Definition can't be updated while data migration is not done");

            var response = await _worker.UpdateSyncDef(syncDto);
            return !response.HasError ? NoContent() : GetErrorResponse(response);
        }
        

        [HttpDelete("{syncId:int}")]
        [ProducesResponseType(204)]
        [ProducesResponseType(400, Type = typeof(ErrorResponse))]
        [ProducesResponseType(404, Type = typeof(ErrorResponse))]
        [ProducesResponseType(409, Type = typeof(ErrorResponse))]
        [ProducesResponseType(500, Type = typeof(ErrorResponse))]
        public async Task<IActionResult> DeleteSyncDefAsync([FromRoute] int syncId)
        {
            // Delete and ResetSync share this async id check, so both refuse the same ids before
            // the worker runs.
            var validationResult = await _deleteAndResetSyncValidator.IsSyncDefIdValidAsync(syncId);
            if (!validationResult.IsValid)
                return GetErrorResponse(validationResult);

            var response = await _worker.DeleteSync(syncId);
            return !response.HasError ? NoContent() : GetErrorResponse(response);
        }

        [HttpDelete]
        [ProducesResponseType(204)]
        [ProducesResponseType(400, Type = typeof(ErrorResponse))]
        [ProducesResponseType(404, Type = typeof(ErrorResponse))]
        [ProducesResponseType(409, Type = typeof(ErrorResponse))]
        [ProducesResponseType(500, Type = typeof(ErrorResponse))]
        public async Task<IActionResult> MassDeleteSyncDefs([FromQuery] List<int> syncIds)
        {
            // The ids bind from repeated query keys, for example ?syncIds=3&syncIds=7 gives [3,
            // 7]. The whole list is validated first and then handed to the worker in one call.
            if (!_deleteAndResetSyncValidator.AreSyncDefIdsValid(syncIds, out var validationResult))
                return GetErrorResponse(validationResult);

            var response = await _worker.DeleteSyncDefsAsync(syncIds);
            return !response.HasError ? NoContent() : GetErrorResponse(response);
        }

        [HttpGet("check/{name}")]
        public async Task<IActionResult> CheckSyncNameExists(string name)
        {
            // The name comes from the route segment, and a null or empty value gets an error
            // through the string overload of GetErrorResponse without calling the worker.
            if (string.IsNullOrEmpty(name))
                return GetErrorResponse("Wrong name");

            var response = await _worker.CheckSyncNameExists(name);
            // The body is the worker's BoolVal, so the caller gets a bare true or false.
            return response is { HasError: false } ? Ok(response.BoolVal) : GetErrorResponse(response);
        }

        [HttpPatch("{syncId:int}/agent/{agentId:int}")]
        public async Task<IActionResult> AssignSyncToAgent([FromRoute] int syncId, [FromRoute] int agentId)
        {
            // This overload validates both the sync id and the agent id before the assignment is
            // attempted.
            if (!_syncDefFilterDtoValidator.IsSyncDefFilterValid(syncId, agentId, out var validationResult))
                return GetErrorResponse(validationResult);
            var response = await _worker.AssignSyncToAgent(syncId, agentId);

            return !response.HasError ? NoContent() : GetErrorResponse(response);
        }
        
        [HttpPatch]
        [Route("reset/{syncId:int}")]
        [ProducesResponseType(204)]
        [ProducesResponseType(400, Type = typeof(ErrorResponse))]
        [ProducesResponseType(404, Type = typeof(ErrorResponse))]
        [ProducesResponseType(409, Type = typeof(ErrorResponse))]
        [ProducesResponseType(500, Type = typeof(ErrorResponse))]
        public async Task<IActionResult> ResetSync([FromRoute] int syncId)
        {
            var validationResult = await _deleteAndResetSyncValidator.IsSyncDefIdValidAsync(syncId);
            if (!validationResult.IsValid)
                return GetErrorResponse(validationResult);

            var response = await _worker.ResetSync(syncId);
            return !response.HasError ? NoContent() : GetErrorResponse(response);
        }
        
        [HttpPatch]
        [Route("stop/{syncId:int}")]
        [ProducesResponseType(204)]
        [ProducesResponseType(400, Type = typeof(ErrorResponse))]
        [ProducesResponseType(404, Type = typeof(ErrorResponse))]
        [ProducesResponseType(409, Type = typeof(ErrorResponse))]
        [ProducesResponseType(500, Type = typeof(ErrorResponse))]
        public async Task<IActionResult> StopSync([FromRoute] int syncId)
        {
            // The existence check goes through the definition worker, while the stop itself goes
            // through the job worker.
            var hasAnyJob = await _worker.HasAnyJob(syncId);
    
            // Only BoolVal is read here. When it is false the request is refused with a
            // not-running message and the job worker is never called.
            if (hasAnyJob.BoolVal == false)
                return GetErrorResponse("You can't stop sync which is currently not running.");
            
            var response = await _jobworker.StopSync(syncId);
            return !response.HasError ? NoContent() : GetErrorResponse(response);
        }
    }
}
