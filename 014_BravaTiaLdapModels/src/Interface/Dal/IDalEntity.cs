/*
 * Declares data access for directory entities (LdapEntity) and their per-sync links
 * (LdapSyncEntity). It covers saves one at a time, in lists and in batches, lookups by id, unique
 * id, path and sync definition, paged DTO views, last-sync date updates, and deletes keyed by
 * several fields. Filtering takes two forms: Expression predicates for queries and existence
 * checks, and plain Func delegates for the condition lists on the save overloads.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.DTOs.DbProjections.Entities;
using BravaTia.Ldap.Models.DTOs.Entities;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.Pagination;
using BravaTia.Ldap.Models.Request;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Models.SyncDefinition;

namespace BravaTia.Ldap.Models.Interface.Dal
{
    public interface IDalEntity
    {
        Task SaveLdapEntity(LdapEntity entity);
        /// <summary>
        /// This list overload of SaveLdapEntity takes condList as in-memory Func delegates, not
        /// expression trees, and condList defaults to null.
        /// </summary>
        Task SaveLdapEntity(IList<LdapEntity> list, List<Func<LdapEntity, bool>> condList = null);
        /// <summary>
        /// The batch saves for both record kinds share the same optional Func condition-list shape
        /// as the list save above.
        /// </summary>
        Task SaveLdapEntitiesBatch(IList<LdapEntity> list, List<Func<LdapEntity, bool>> condList = null);
        Task SaveLdapSyncEntitiesBatch(IList<LdapSyncEntity> list, List<Func<LdapSyncEntity, bool>> condList = null);
        Task SaveLdapEntities(IList<LdapEntity> list);
        Task<IList<LdapEntity>> GetLdapEntities();
        /// <summary>
        /// Takes an Expression so a query provider can translate the predicate, unlike the Func
        /// conditions used by the save methods.
        /// </summary>
        Task<IList<LdapEntity>> GetLdapEntities(Expression<System.Func<LdapEntity, bool>> predicate);
        Task<IList<LdapSyncEntity>> GetLdapSyncEntitiesBySyncDef(SyncDef sync);
        Task<IList<LdapSyncEntity>> GetLdapSyncEntitiesByEntityId(int entityId);
        Task<List<ChangedEntity>> GetChangedEntities();
        Task DeleteSyncEntities(IList<LdapSyncEntity> deleteList);
        Task DeleteEntities(IList<LdapEntity> deleteList);
        Task SaveLdapSyncEntities(IList<LdapSyncEntity> list);
        Task UpdateEntitiesJalderenObject(List<JalderenSyncItem> items);
        Task<LdapEntity> GetEntityById(int id);
        /// <summary>
        /// Returns a nullable int, so callers must handle the case where no object id is returned
        /// for the given unique id.
        /// </summary>
        Task<int?> GetJalderenObjectIdByLdapUniqueId(string ldapId);
        Task<LdapSyncEntity> GetLdapSyncEntityByPath(string path);
        /// <summary>
        /// A separate batch lookup with the same signature as GetLdapSyncEntityByPath.
        /// </summary>
        Task<LdapSyncEntity> GetLdapSyncEntityByPathForBatch(string path);
        /// <summary>
        /// The new relation-built value is passed as a single char rather than a bool, and the bool
        /// result reports the outcome.
        /// </summary>
        Task<bool> UpdateRelationBuilt(string path, char newVal);
        /// <summary>
        /// parentLdapEntityId is nullable, which allows a check for an entity that has no parent.
        /// </summary>
        Task<bool> RelationExistsInOtherSyncs(int ldapEntityId, int? parentLdapEntityId);
        Task<List<int>> GetGroupIdsInDef(int entityId, int syncDefId);
        Task<IList<EntityLastSyncedByDto>> GetAllRelationsForMultipleEntities(List<int> entityIds);
        Task SaveLdapSyncEntity(LdapSyncEntity syncEntity);
        Task SaveLdapSyncEntitiesList(List<LdapSyncEntity> syncEntities);
        /// <summary>
        /// The two last-sync updates use different keys, paths for sync entities and int ids for
        /// entities, and each applies a single DateTime to the whole list.
        /// </summary>
        Task UpdateSyncEntitiesLastSyncDate(List<string> syncEntityPaths, DateTime lastSyncDate);
        Task UpdateEntitiesLastSyncDate(List<int> entityIds, DateTime lastSyncDate);
        Task UpdateEntityLastSync(IList<LdapSyncEntity> entities);
        Task<IList<LdapEntityDto>> GetLdapEntityDto();
        Task<PaginatedList<LdapEntityWithSyncNameDto>> GetPaginatedLdapEntities(LdapEntitiesRequestFilter filter, PaginatedRequestParameters parameters);
        Task<IList<LdapSyncEntity>> GetLdapSyncEntities();
        Task<PaginatedList<LdapRelationDto>> GetPaginatedLdapSyncEntities(LdapEntitiesRequestFilter filter, PaginatedRequestParameters parameters);
        Task<LdapSyncEntity> GetLdapSyncEntityByEntityId(int entityId);
        /// <summary>
        /// Synchronous existence checks, one per record type, each taking an expression predicate.
        /// </summary>
        bool AnyLdapEntity(Expression<Func<LdapEntity, bool>> expression);
        bool AnyLdapSyncEntity(Expression<Func<LdapSyncEntity, bool>> expression);
        Task DeleteEntitiesSyncEntitiesBySyncDef(int syncDefId);
        Task ResetSyncDef(int syncDefId);
        /// <summary>
        /// The single add returns one int, and the list form returns an IList&lt;int&gt;.
        /// </summary>
        Task<int> AddNewLdapEntity(LdapEntity entity);
        Task<IList<int>> AddNewLdapEntitiesList(List<LdapEntity> entities);
        Task DeleteAllLdapEntities();
        Task<LdapEntity> GetEntityByLdapUniqueId(string ldapUniqueId);
        Task<IList<LdapEntity>> GetEntitiesByLdapUniqueIds(List<string> ldapUniqueIds);
        Task DeleteEntitiesByJalderenObjectId(int jalderenObjectId);
        Task DeleteEntitiesByEntityName(string entityName);
        Task DeleteEntitiesByLdapUniqueId(List<string> ldapUniqueIds);
        Task DeleteSyncEntitiesByPath(List<string> syncEntityPaths);
        Task DeleteSyncEntitiesByEntityId(int entityId);
        /// <summary>
        /// Deletes only those entities of a sync definition whose JALDEREN object id is null.
        /// </summary>
        Task DeleteEntityWithNullJalderenObjIdBySyncDef(int syncDefId);
    }
}
