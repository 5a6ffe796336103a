/*
 * Serves the admin HTTP endpoints for listing, exporting, marking as ignored and deleting
 * synchronized LDAP entities and their relations. Each action follows the same path: an optional
 * input check or state guard, one call to IEntityWorker, then a mapping of the worker result's
 * HasError flag to an error response or to the success payload. The list endpoints validate a
 * query filter and return paged results. The export endpoints take the worker's full unfiltered
 * set. The write endpoints are gated: ignore updates by the migration flag in the service config,
 * and deletion by the sync job worker's running check.
 */
using FluentValidation.Results;
using Microsoft.AspNetCore.Mvc;
using BravaTia.Ldap.Models.DTOs.Entities;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.Pagination;
using BravaTia.Ldap.Models.Request;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Service.Authorization;
using BravaTia.Ldap.Service.Validators;
using BravaTia.Ldap.Service.Validators.LdapEntities;

namespace BravaTia.Ldap.Service.Controllers.AdminApi
{
    /// <summary>
    /// Every action gets the LdapServiceAuthorization attribute and the api/admin/entities prefix;
    /// an action's own Route is appended, so "relations" becomes api/admin/entities/relations.
    /// </summary>
    [LdapServiceAuthorization]
    [Route("api/admin/entities")]
    public class AdminEntitiesController : BaseController
    {
        private readonly IEntityWorker _worker;
        private readonly LdapEntitiesRequestFilterDtoValidator _entitiesRequestFilterDtoValidator;
        private readonly LdapEntitiesIgnoreValidator _ldapEntitiesIgnoreValidator;
        private readonly ILdapServiceConfigFactory _ldapServiceConfigFactory;
        private readonly ISyncJobWorker _jobworker;

        public AdminEntitiesController(IEntityWorker worker, LdapEntitiesRequestFilterDtoValidator entitiesRequestFilterDtoValidator, LdapEntitiesIgnoreValidator ldapEntitiesIgnoreValidator, ILdapServiceConfigFactory ldapServiceConfigFactory, ISyncJobWorker jobworker)
        {
            _worker = worker;
            _entitiesRequestFilterDtoValidator = entitiesRequestFilterDtoValidator;
            _ldapEntitiesIgnoreValidator = ldapEntitiesIgnoreValidator;
            _ldapServiceConfigFactory = ldapServiceConfigFactory;
            _jobworker = jobworker;
        }

        [HttpGet]
        [ProducesResponseType(200, Type = typeof(PaginatedList<LdapEntityWithSyncNameDto>))]
        [ProducesResponseType(400, Type = typeof(ErrorResponse))]
        [ProducesResponseType(404, Type = typeof(ErrorResponse))]
        [ProducesResponseType(500, Type = typeof(ErrorResponse))]
        public async Task<IActionResult> GetLdapEntities([FromQuery] LdapEntitiesRequestFilter filter, [FromQuery] PaginatedRequestParameters parameters)
        {
            // The filter is checked before the worker is called, so a rejected filter returns the
            // validator's errors and no query runs.
            if (!_entitiesRequestFilterDtoValidator.IsDtoValid(filter, out ValidationResult validationResult))
            {
                return GetErrorResponse(validationResult);
            }
            var result = await _worker.GetPaginatedLdapEntities(filter, parameters);
            // The worker reports failure through HasError instead of throwing; on success only the
            // PaginatedEntities part of its result goes into the response body.
            return result.HasError ? GetErrorResponse(result) : Ok(result.PaginatedEntities);
        }

        [HttpGet]
        [Route("relations")]
        [ProducesResponseType(200, Type = typeof(PaginatedList<LdapRelationDto>))]
        [ProducesResponseType(400, Type = typeof(ErrorResponse))]
        [ProducesResponseType(404, Type = typeof(ErrorResponse))]
        [ProducesResponseType(500, Type = typeof(ErrorResponse))]
        public async Task<IActionResult> GetEntityRelations([FromQuery] LdapEntitiesRequestFilter filter, [FromQuery] PaginatedRequestParameters parameters)
        {
            // The same filter validator as the entity listing is reused, so both list endpoints
            // accept and reject the same filters.
            if (!_entitiesRequestFilterDtoValidator.IsDtoValid(filter, out ValidationResult validationResult))
            {
                return GetErrorResponse(validationResult);
            }
            // The paging parameters are passed straight to the worker, which does the paging
            // itself.
            var result = await _worker.GetPaginatedRelatedLdapEntities(filter, parameters);
            return result.HasError ? GetErrorResponse(result) : Ok(result.PaginatedRelations);
        }

        [HttpGet]
        [Route("export")]
        [ProducesResponseType(200, Type = typeof(FileStreamResult))]
        [ProducesResponseType(400, Type = typeof(ErrorResponse))]
        [ProducesResponseType(404, Type = typeof(ErrorResponse))]
        [ProducesResponseType(500, Type = typeof(ErrorResponse))]
        public async Task<IActionResult> ExportEntitiesCsvFile()
        {
            var result = await _worker.GetLdapEntities();
            // There is no filter or paging here: the whole entity set from the worker is passed
            // with its count and the label "Entities" to the base controller's GetExportFile.
            return result.HasError ? GetErrorResponse(result) : GetExportFile(result.LdapEntities.Count, result.LdapEntities, "Entities");
        }

        [HttpGet]
        [Route("export/relations")]
        [ProducesResponseType(200, Type = typeof(FileStreamResult))]
        [ProducesResponseType(400, Type = typeof(ErrorResponse))]
        [ProducesResponseType(404, Type = typeof(ErrorResponse))]
        [ProducesResponseType(500, Type = typeof(ErrorResponse))]
        public async Task<IActionResult> ExportRelationsCsvFile()
        {
            var result = await _worker.GetRelatedLdapEntities();
            // This mirrors the entity export but reads LdapSyncEntities and uses the label
            // "Relations".
            return result.HasError ? GetErrorResponse(result) : GetExportFile(result.LdapSyncEntities.Count, result.LdapSyncEntities, "Relations");
        }

        [HttpPatch]
        [Route("ignore")]
        [ProducesResponseType(204)]
        [ProducesResponseType(400, Type = typeof(ErrorResponse))]
        [ProducesResponseType(404, Type = typeof(ErrorResponse))]
        [ProducesResponseType(500, Type = typeof(ErrorResponse))]
        public async Task<IActionResult> SetIgnoreEntities(Dictionary<string, bool> entityDict)
        {
            // Both ignore endpoints use one validator and tell it which kind of item it is
            // checking through IgnoredItemType.
            if (!_ldapEntitiesIgnoreValidator.IsDictionaryValid(IgnoredItemType.Entity, entityDict, out ValidationResult validationResult))
            {
                return GetErrorResponse(validationResult);
            }
            // The migration flag is checked only after validation, so bad input still gets
            // validation errors while a migration is pending.
            if (_ldapServiceConfigFactory.Config.RequiredJalderenMigration)
            {
                return ErrorResponse("Entity can't be updated while data migration is not done");
            }

            // JSON object keys bind as strings, and entity keys are turned into int ids here, e.g.
            // {"42": true} becomes {42: true}; int.Parse throws on a key that isn't an integer, so
            // keys must be numeric by this point.
            Dictionary<int, bool> entityIgnores = entityDict.ToDictionary(d => int.Parse(d.Key), d => d.Value);
            var result = await _worker.IgnoreEntities(entityIgnores);
            return result.HasError ? GetErrorResponse(result) : NoContent();
        }

        [HttpPatch]
        [Route("ignore/relations")]
        [ProducesResponseType(204)]
        [ProducesResponseType(400, Type = typeof(ErrorResponse))]
        [ProducesResponseType(404, Type = typeof(ErrorResponse))]
        [ProducesResponseType(500, Type = typeof(ErrorResponse))]
        public async Task<IActionResult> SetIgnoreRelations(Dictionary<string, bool> entityDict)
        {
            if (!_ldapEntitiesIgnoreValidator.IsDictionaryValid(IgnoredItemType.Relation, entityDict, out ValidationResult validationResult))
            {
                return GetErrorResponse(validationResult);
            }
            if (_ldapServiceConfigFactory.Config.RequiredJalderenMigration)
            {
                return ErrorResponse("Sync Entity can't be updated while data migration is not done");
            }

            // Unlike entities, relation keys are passed to the worker as strings with no
            // conversion.
            var response = await _worker.IgnoreRelations(entityDict);
            return response.HasError ? GetErrorResponse(response) : NoContent();
        }

        [HttpDelete]
        [ProducesResponseType(204)]
        [ProducesResponseType(400, Type = typeof(ErrorResponse))]
        [ProducesResponseType(409, Type = typeof(ErrorResponse))]
        [ProducesResponseType(500, Type = typeof(ErrorResponse))]
        public async Task<IActionResult> DeleteEntitiesRelations()
        {
            // Deletion is refused while the job worker reports a running sync, so the entity store
            // isn't cleared in the middle of a sync.
            var isSyncJobRunning = await _jobworker.IsSyncJobRunningAsync();

            if (isSyncJobRunning)
            {
                return GetErrorResponse("You can not perform this action as there are running Syncs. Please retry after sync completion.");
            }

            // A single worker call with no arguments removes the entities; success returns 204
            // with no body.
            var response = await _worker.DeleteLdapEntities();
            return response.HasError ? GetErrorResponse(response) : NoContent();
        }
    }
}
