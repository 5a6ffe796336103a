/*
 * Exposes admin HTTP endpoints under api/admin/domains for listing, exporting, reading, creating,
 * updating and deleting LDAP domains through IAdminDomainWorker. Most actions check the request
 * with the matching validator first, and create and update are also refused while the service
 * config reports RequiredJalderenMigration. Deletes behave differently from the other actions: a
 * validation failure caused by running jobs is answered with 409 Conflict, carrying those jobs
 * fetched from the worker, instead of the plain validation errors. Successful calls return Ok,
 * Created or NoContent, and failures go through the base controller's GetErrorResponse or
 * ErrorResponse helpers.
 */
using FluentValidation.Results;
using Microsoft.AspNetCore.Mvc;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.DTOs.LdapDomains;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.Pagination;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Service.Authorization;
using BravaTia.Ldap.Service.Validators.Domains;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Service.Controllers.AdminApi
{
    /// <summary>
    /// Controller for managing all domains
    /// </summary>
    [LdapServiceAuthorization]
    [Route($"api/admin/domains")]
    public class AdminDomainController : BaseController
    {
        private readonly IAdminDomainWorker _domainWorker;
        private readonly CreateLdapDomainDtoValidator _createLdapDtoValidator;
        private readonly UpdateLdapDomainDtoValidator _updateLdapDtoValidator;
        private readonly DomainValidator _domainValidator;
        private readonly DeleteLdapDomainValidator _deleteLdapDomainValidator;
        /// <summary>
        /// Read on each create and update request for the RequiredJalderenMigration flag.
        /// </summary>
        private readonly ILdapServiceConfigFactory _ldapServiceConfigFactory;

        public AdminDomainController(IAdminDomainWorker domainWorker, CreateLdapDomainDtoValidator createLdapDtoValidator, UpdateLdapDomainDtoValidator updateLdapDtoValidator, DomainValidator domainValidator, DeleteLdapDomainValidator deleteLdapDomainValidator, ILdapServiceConfigFactory ldapServiceConfigFactory)
        {
            _domainWorker = domainWorker;
            _createLdapDtoValidator = createLdapDtoValidator;
            _updateLdapDtoValidator = updateLdapDtoValidator;
            _domainValidator = domainValidator;
            _deleteLdapDomainValidator = deleteLdapDomainValidator;
            _ldapServiceConfigFactory = ldapServiceConfigFactory;
        }

        /// <summary>
        /// GET all domains with paginaion 
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [ProducesResponseType(200, Type = typeof(PaginatedList<GetLdapDomainExtendedDto>))]
        [ProducesResponseType(500, Type = typeof(LdapDomainResponse))]
        public async Task<IActionResult> GetDomainsAsync([FromQuery] PaginatedRequestParameters paginationParameters, [FromQuery]int agentId)
        {
            // agentId is a plain int from the query, so it reaches the worker as 0 when omitted.
            var result = await _domainWorker.GetPaginatedDomainsAsync(paginationParameters, agentId);
            return result.HasError ?
                GetErrorResponse(result) :
                Ok(result.PaginatedDomainList);
        }
        
        /// <summary>
        /// GET all domains for export
        /// </summary>
        /// <returns></returns>
        [HttpGet("export")]
        [ProducesResponseType(200, Type = typeof(FileStreamResult))]
        [ProducesResponseType(500, Type = typeof(LdapDomainResponse))]
        public async Task<IActionResult> GetDomainsForExportAsync()
        {
            // Export and the "all" endpoint both use the same unpaginated GetDomainsAsync call,
            // and only the way the result is returned differs.
            var result = await _domainWorker.GetDomainsAsync();
            return result.HasError ?
                GetErrorResponse(result) :
                this.GetExportFile(result.DomainList.Count(), result.DomainList, "Domains");
        }

        /// <summary>
        /// GET all domains without paginaion 
        /// </summary>
        /// <returns></returns>
        [HttpGet("all")]
        [ProducesResponseType(200, Type = typeof(IList<GetLdapDomainExtendedDto>))]
        [ProducesResponseType(500, Type = typeof(LdapDomainResponse))]
        public async Task<IActionResult> GetDomainsWithoutPagination()
        {
            var result = await _domainWorker.GetDomainsAsync();
            return result.HasError ?
                GetErrorResponse(result) :
                Ok(result.DomainList);
        }

        /// <summary>
        /// GET domain by Id 
        /// </summary>
        /// <param name="domainId">Domain Id</param>
        /// <returns></returns>
        [HttpGet("{domainId:int}")]
        [ProducesResponseType(200, Type = typeof(GetLdapDomainExtendedDto))]
        [ProducesResponseType(404, Type = typeof(ErrorResponse))]
        [ProducesResponseType(500, Type = typeof(LdapDomainResponse))]
        public async Task<IActionResult> GetDomainAsync([FromRoute] int domainId)
        {
            // The check here is synchronous, unlike the awaited validators used by the delete
            // actions.
            if (!_domainValidator.IsDomainValid(domainId, out var validationResult))
            {
                return GetErrorResponse(validationResult);
            }
            
            var result = await _domainWorker.GetDomainByIdAsync(domainId);
            
            // The worker returns a list even for one id, so the first element is the response
            // body, and an empty list gives a null body.
            return result.HasError ? 
                GetErrorResponse(result) : 
                Ok(result.DomainList.FirstOrDefault());
        }

        /// <summary>
        /// Create a new domain 
        /// </summary>
        /// <param name="domainDto"></param>
        /// <returns></returns>
        [HttpPost]
        [ProducesResponseType(201, Type = typeof(int))]
        [ProducesResponseType(400, Type = typeof(ErrorResponse))]
        [ProducesResponseType(409, Type = typeof(ErrorResponse))]
        [ProducesResponseType(500, Type = typeof(ErrorResponse))]
        public async Task<IActionResult> AddDomainAsync([FromBody] CreateLdapDomainDto domainDto)
        {
            // Validation runs before the migration gate, so a malformed body gets validation
            // errors even while migration is pending.
            if (!_createLdapDtoValidator.IsCreateLdapDomainDtoValid(domainDto, out var validationResult))
            {
                return ErrorResponse(validationResult);
            }

            // Creation is refused while RequiredJalderenMigration is set; the flag is read from the
            // factory on each request, so a change takes effect without a restart.
            if (_ldapServiceConfigFactory.Config.RequiredJalderenMigration)
            {
                return ErrorResponse("Domains can't be created while data migration is not done");
            }
            
            var result = await _domainWorker.CreateDomainAsync(domainDto);
            // With NewObjectId 42, the response is 201 with location "api/admin/domains/42" and
            // the body 42.
            return !result.HasError ? 
                Created($"api/admin/domains/{result.NewObjectId}", result.NewObjectId) : 
                ErrorResponse(result);
        }

        /// <summary>
        /// Update the domain 
        /// </summary>
        /// <param name="domainDto"></param>
        /// <returns></returns>
        [HttpPatch]
        [ProducesResponseType(204)]
        [ProducesResponseType(typeof(ErrorResponse), 400)]
        [ProducesResponseType(typeof(ErrorResponse), 404)]
        [ProducesResponseType(typeof(ErrorResponse), 409)]
        [ProducesResponseType(typeof(ErrorResponse), 500)]
        public async Task<IActionResult> UpdateDomainAsync([FromBody] UpdateLdapDomainDto domainDto)
        {
            if (!_updateLdapDtoValidator.IsUpdateLdapDomainDtoValid(domainDto, out var validationResult))
            {
                return ErrorResponse(validationResult);
            }

            // This is the same gate as in AddDomainAsync and is also checked after validation, so
            // an invalid body is reported first.
            if (_ldapServiceConfigFactory.Config.RequiredJalderenMigration)
            {
                return ErrorResponse("Domains can't be updated while data migration is not done");
            }
            
            var result = await _domainWorker.UpdateDomainAsync(domainDto);
            return !result.HasError ?
                NoContent() :
                ErrorResponse(result);
        }

        [HttpDelete("{domainId:int}")]
        [ProducesResponseType(204)]
        [ProducesResponseType(typeof(ErrorResponse), 400)]
        [ProducesResponseType(typeof(ErrorResponse), 404)]
        [ProducesResponseType(typeof(ErrorResponse), 409)]
        [ProducesResponseType(typeof(ErrorResponse), 500)]
        public async Task<IActionResult> DeleteDomainAsync([FromRoute] int domainId)
        {
            // The validator is awaited and returns a FluentValidation result whose error codes
            // decide the kind of failure response.
            var validationResult = await _deleteLdapDomainValidator.IsDeleteDomainIdValidAsync(domainId);
            if (!validationResult.IsValid)
            {
                // Any single error with code "409" switches the whole response to Conflict, and
                // any other validation errors in the same result are not returned.
                if (validationResult.Errors.Any(e => e.ErrorCode == "409"))
                {
                    // Running jobs are looked up only for this one domain, wrapped in a list
                    // because the worker filters by a set of ids.
                    var conflictingRunningJobs = await _domainWorker.GetRunningJobsByFilteredDomainIds(new List<int>(){domainId});
                    return Conflict(conflictingRunningJobs);
                }
                return GetErrorResponse(validationResult);
            }
            
            var result = await _domainWorker.DeleteLdapDomain(domainId);
            
            return !result.HasError ?
                NoContent():
                GetErrorResponse(result);
        }
        
        /// <summary>
        /// Delete a list of domains
        /// </summary>
        /// <param name="domainIds"></param>
        /// <returns></returns>
        [HttpDelete]
        [ProducesResponseType(204)]
        [ProducesResponseType(typeof(ErrorResponse), 400)]
        [ProducesResponseType(typeof(ErrorResponse), 404)]
        [ProducesResponseType(typeof(DomainSyncWithRunningJobDto), 409)]
        [ProducesResponseType(typeof(ErrorResponse), 500)]
        public async Task<IActionResult> DeleteDomainsAsync([FromQuery] List<int> domainIds)
        {                
            // Unlike the single delete, the validator itself reports which ids conflict through
            // conflictingJobsIds, instead of the controller scanning error codes.
            if (!_deleteLdapDomainValidator.AreDeleteDomainIdsValid(domainIds, out var validationResult, out var conflictingJobsIds))
            {
                // If the validator reports [5] for a request of [3, 5], the response is 409 with
                // the running jobs for domain 5 only, and other validation errors are dropped.
                if (!conflictingJobsIds.IsNullOrEmpty())
                {
                    var conflictingRunningJobs = await _domainWorker.GetRunningJobsByFilteredDomainIds(conflictingJobsIds);
                    return Conflict(conflictingRunningJobs);
                }
                return GetErrorResponse(validationResult);
            }
            
            // Only reached when every id passed validation, and then all ids go to the worker in
            // one call.
            var result = await _domainWorker.DeleteLdapDomainsAsync(domainIds);
            
            return !result.HasError ?
                NoContent():
                GetErrorResponse(result);
        }
    }
}
