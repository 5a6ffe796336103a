/*
 * Exposes LDAP entities and their sync relations to callers, wrapping each data-access call in a
 * response object. Each public method creates its response, awaits the entity or sync-job data
 * layer inside a try block, and on an exception hands it to a base-class helper that records it on
 * that response, so callers get the response back rather than the exception. The ignore operations
 * rewrite the ShouldBeSync flag as the character '1' or '0' on entities and relations and save
 * them back. The unpaginated entity listing is enriched per entity with the latest job status and
 * a sync name. Deleting all entities raises an audit event once the deletion has finished.
 */
using AutoMapper;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.DTOs.Entities;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Interface.Dal;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.Pagination;
using BravaTia.Ldap.Models.Request;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Dal;
using BravaTia.Auth;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System.Linq.Expressions;
using Newtonsoft.Json;
using BravaTia.Ldap.Models.DTOs.DbProjections.Entities;
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Service.Workers
{
    /// <summary>
    /// Holds no mutable state of its own; the data-access objects, the mapper and the audit worker
    /// are injected and kept for the worker's lifetime.
    /// </summary>
    public class EntityWorker : BaseWorker, IEntityWorker
    {
        private readonly IDalEntity _dalEntity;
        private readonly IDalSyncJob _dalSyncJob;
        private readonly IMapper _mapper;
        private readonly IAuditWorker _auditWorker;

        public EntityWorker(
            ILogger<EntityWorker> logger,
            ILdapServiceAppConfig appConfig,
            IDalEntity dalEntity,
            IDalSyncJob dalSyncJob,
            IMapper mapper,
            IAuditWorker auditWorker
        ) : base(logger, appConfig)
        {
            _dalEntity = dalEntity;
            _dalSyncJob = dalSyncJob;
            _mapper = mapper;
            _auditWorker = auditWorker;
        }

        public async Task<ChangedEntityResponse> GetChangedEntitiesAsync()
        {
            Logger.LogDebug("GetChangedEntitiesAsync start");
            var response = new ChangedEntityResponse();
            try
            {
                response.Entities = await _dalEntity.GetChangedEntities();
                Logger.LogDebug($"GetChangedEntitiesAsync finish. Entities count={response.Entities.Count}");
            }
            catch (Exception e)
            {
                WriteErrorResponse(response, e, $"EntityWorker::GetEntitiesAsync error", "");
            }
            return response;
        }

        public async Task<LdapEntitiesResponse> GetLdapEntities()
        {
            Logger.LogDebug($"GetLdapEntities started.");
            var response = new LdapEntitiesResponse();
            try
            {
                var ldapEntities = await _dalEntity.GetLdapEntityDto();
                // The data-layer DTOs are first mapped to the sync-name DTO type, because the
                // enrichment step below fills in properties that exist only on that type.
                response.LdapEntities = _mapper.Map<IList<LdapEntityWithSyncNameDto>>(ldapEntities);
                var result = await GetEntitiesWithStatusAndSyncName(response.LdapEntities);
                // The enriched collection replaces the mapped list, so the count logged next
                // reflects the returned entities.
                response.LdapEntities = result.ToList();
                Logger.LogDebug($"GetLdapEntities finish. Entities count={response.LdapEntities.Count}");
            }
            catch (Exception e)
            {
                CreateErrorResponse(response, e, $"GetLdapEntities error.", "Error getting Ldap entities");
            }

            return response;
        }


        public async Task<LdapEntitiesResponse> GetPaginatedLdapEntities(LdapEntitiesRequestFilter filter, PaginatedRequestParameters parameters)
        {
            Logger.LogDebug($"GetPaginatedLdapEntities started, filter={filter}");
            var response = new LdapEntitiesResponse();
            try
            {
                // Filtering and paging are left entirely to the data layer; this worker applies no
                // mapping or enrichment to paginated results.
                response.PaginatedEntities = await _dalEntity.GetPaginatedLdapEntities(filter, parameters);
            }
            catch (Exception e)
            {
                CreateErrorResponse(response, e, $"GetPaginatedLdapEntities error. Filter={filter}", "Error getting Ldap entities");
            }
            return response;
        }

        public async Task<LdapRelationsResponse> GetRelatedLdapEntities()
        {
            Logger.LogDebug("GetRelatedLdapEntities started.");
            var response = new LdapRelationsResponse();
            try
            {
                var ldapLinks = await _dalEntity.GetLdapSyncEntities();
                response.LdapSyncEntities = _mapper.Map<IList<LdapRelationDto>>(ldapLinks);
            }
            catch (Exception e)
            {
                CreateErrorResponse(response, e, "GetRelatedLdapEntities error.", "Error getting Ldap relations");
            }

            return response;
        }

        public async Task<LdapRelationsResponse> GetPaginatedRelatedLdapEntities(LdapEntitiesRequestFilter filter, PaginatedRequestParameters parameters)
        {
            Logger.LogDebug($"GetPaginatedRelatedLdapEntities started, filter={filter}");
            var response = new LdapRelationsResponse();
            try
            {
                response.PaginatedRelations = await _dalEntity.GetPaginatedLdapSyncEntities(filter, parameters);
            }
            catch (Exception e)
            {
                CreateErrorResponse(response, e, $"GetPaginatedRelatedLdapEntities error. Filter={filter}", "Error getting Ldap relations");
            }

            return response;
        }

        public async Task<ErrorResponse> IgnoreEntities(Dictionary<int, bool> entityDict)
        {
            Logger.LogDebug("IgnoreEntities started");
            var response = new ErrorResponse { ErrorMessages = new List<string>() };
            // The keys are joined before the try block so the error message can name every
            // requested id; for example, ids 3 and 7 become "3,7".
            string strList = string.Join(",", entityDict.Keys);
            try
            {
                // Entries are awaited one after another. The first failing entry ends the loop,
                // and this method makes no attempt to undo the entries saved before it.
                foreach (var (entId, status) in entityDict)
                {
                    await SetIgnoredEntityAndItsRelations(entId, status);
                }
            }
            catch (Exception e)
            {
                // The response starts with an empty ErrorMessages list, so a caller sees an empty
                // list when every entry succeeded.
                CreateErrorResponse(response, e, "SetIgnoredItems error. list="+strList, "Error update ignored Entities");
            }
            return response;
        }

        public async Task<ErrorResponse> IgnoreRelations(Dictionary<string, bool> relationDictionary)
        {
            Logger.LogDebug("IgnoreRelations started");
            var response = new ErrorResponse { ErrorMessages = new List<string>() };
            string allKeys = string.Join(",", relationDictionary.Keys);
            try
            {
                // Each key is an LDAP path, which is used to look up one sync relation; the
                // entries are handled in sequence, as in IgnoreEntities.
                foreach (var (ldapPath, status) in relationDictionary)
                {
                    await SetIgnoredRelation(ldapPath, status);
                }
            }
            catch (Exception e)
            {
                CreateErrorResponse(response, e, "SetIgnoredItems error. list="+allKeys, "Error update ignored Relations");
            }
            return response;
        }

        public async Task<BaseResponse> SaveSyncEntity(LdapSyncEntity syncEntity)
        {
            var response = new BaseResponse();
            try
            {
                await _dalEntity.SaveLdapSyncEntity(syncEntity);
            }
            catch (Exception e)
            {
                WriteErrorResponse(response, e, $"SaveSyncEntity error.syncEntity={syncEntity}", "");
            }
            return response;
        }

        public async Task<BaseResponse> SaveEntity(LdapEntity entity)
        {
            var response = new BaseResponse();
            try
            {
                // NewObjectId carries whatever id the data layer returns for the inserted entity;
                // it is left unset when the insert throws.
                response.NewObjectId = await _dalEntity.AddNewLdapEntity(entity);
            }
            catch (Exception e)
            {
                WriteErrorResponse(response, e, $"SaveEntity error.syncEntity={entity}", "");
            }
            return response;
        }

        /// <summary>
        /// Reads the relation by path, sets its flag and writes it back, so a true status becomes
        /// '1' and a false status becomes '0'.
        /// </summary>
        private async Task SetIgnoredRelation(string ldapPath, bool status)
        {
            var syncEntity = await _dalEntity.GetLdapSyncEntityByPath(ldapPath);
            syncEntity.ShouldBeSync = status ? '1' : '0';
            await _dalEntity.SaveLdapSyncEntity(syncEntity);
        }

        /// <summary>
        /// Ignoring an entity cascades the same flag to every relation linked to its id, and the
        /// relations are saved in one batch before the entity itself.
        /// </summary>
        private async Task SetIgnoredEntityAndItsRelations(int entId, bool status)
        {
            var entity = await _dalEntity.GetEntityById(entId);
            var relatedEntities = await _dalEntity.GetLdapSyncEntitiesByEntityId(entId);
            // When an entity has no relations, the batch save is skipped and only the entity is
            // updated.
            if (!relatedEntities.IsNullOrEmpty())
            {
                foreach (var link in relatedEntities)
                {
                    link.ShouldBeSync = status ? '1' : '0';
                }
                await _dalEntity.SaveLdapSyncEntities(relatedEntities);
            }
            entity.ShouldBeSync = status ? '1' : '0';
            await _dalEntity.SaveLdapEntity(entity);
        }

        private async Task<ICollection<LdapEntityWithSyncNameDto>> GetEntitiesWithStatusAndSyncName(ICollection<LdapEntityWithSyncNameDto> entities)
        {
            // Relations for all entity ids are fetched in a single query, while job status is then
            // read once per entity inside the projection.
            var syncEntities = await _dalEntity.GetAllRelationsForMultipleEntities(entities.Select(s=>s.Id).ToList());
            // SelectAsync runs the lambda for each DTO; the lambda changes the DTO in place and
            // returns it, so the result holds the same instances with two more fields set.
            return await entities.SelectAsync(async e =>
            {
                var lastJob = await _dalSyncJob.GetJobByEntityId(e.Id);
                // When no job exists for the entity, SyncJobStatus is set to null.
                e.SyncJobStatus = lastJob?.Status;
                // Only the first relation that matches the entity id supplies the name. For
                // example, an entity with relations syncA and syncB, in that order, gets syncA,
                // and an entity with no relations gets null.
                e.LastSyncName = syncEntities.FirstOrDefault(s=>s.EntityId == e.Id)?.SyncName;
                return e;
            });

        }

        public async Task<DeleteSyncsResponse> DeleteLdapEntities()
        {
            var response = new DeleteSyncsResponse();
            try
            {
                Logger.LogInformation("Deleting all entities and relations from DSS.");
                // The deletion removes entities and their relations, so the audit text below
                // describes both.
                await _dalEntity.DeleteAllLdapEntities();
                Logger.LogInformation("Deleted all entities and relations from DSS.");
                // The audit event is raised only after the delete call returns; if the delete
                // throws, no audit event is raised.
                await _auditWorker.HandleAuditEventAsync(AuditEvents.DssEntitiesAndRelationsDeletedFromDss, "Deleted all entities and relations from DB");
            }
            catch (Exception e)
            {
                // Besides being recorded on the response, the failure is also logged separately
                // with the exception attached.
                CreateErrorResponse(response, e, "Unable to delete LdapEntities", "Unable to delete LdapEntities");
                Logger.LogError(e, $"Couldn't delete entities and relations from DSS.");
            }
            return response;
        }

    }
}
