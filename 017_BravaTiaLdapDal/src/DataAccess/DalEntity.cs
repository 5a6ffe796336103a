/*
 * Reads, writes and deletes LDAP entities and the sync entities that link each entity to a sync
 * definition and to a parent sync entity, using helpers inherited from DalBase and, for the joined
 * queries, NHibernate sessions opened from ApplicationSession after CheckSessionFactory.
 * Single-item writes and lookups log and rethrow their errors, while the bulk update and per-item
 * loops log and carry on. Before sync entities are deleted, UpdateEntityLastSync copies each one's
 * sync definition id onto its linked entity, while the link can still be read. Entity cleanup for
 * a sync definition keeps entities that have a non-zero BravatiaObjectId or are still linked to
 * another definition. AutoMapper projections turn query results into DTOs for the relation and
 * paginated views.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Linq;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Dal.Infrastructure;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.DTOs.DbProjections.Entities;
using BravaTia.Ldap.Models.DTOs.Entities;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface.Dal;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.Pagination;
using BravaTia.Ldap.Models.Pagination.Handlers;
using BravaTia.Ldap.Models.Request;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Models.SyncDefinition;

namespace BravaTia.Ldap.Dal.DataAccess
{
    /// <summary>
    /// Ldap entities (users, groups, ous) dal.
    /// </summary>
    public class DalEntity : DalBase, IDalEntity
    {
        /// <summary>
        /// AutoMapper instance whose ConfigurationProvider drives the ProjectTo and paginated
        /// projections. It is never used for plain entity loads.
        /// </summary>
        private readonly IMapper _mapper;
        /// <summary>
        /// Chunk size for the batch save methods. Each chunk goes to its own
        /// SaveObjectsListAsyncBatch call, so a list of 2500 items is saved in chunks of at most
        /// 1000.
        /// </summary>
        private int _batchCommitCount = 1000;

        /// <summary>
        /// Ctor
        /// </summary>
        public DalEntity(ILogger<DalEntity> logger, SessionFactoryBuilder applicationSession, IMapper mapper) : base(logger, applicationSession)
        {
            // Stored as given; the projection methods read _mapper.ConfigurationProvider, so it
            // must be a configured mapper.
            _mapper = mapper;
        }

        /// <inheritdoc />
        public async Task SaveLdapEntity(LdapEntity? entity)
        {
            // The entity is handed to the base class upsert; any failure is logged with the
            // entity's text and rethrown to the caller.
            try
            {
                await UpsertObjectAsync(entity);
            }
            catch (Exception e)
            {
                Logger.LogError(e, $"SaveLdapEntity error. entity={entity}");
                throw;
            }
        }

        /// <summary>
        /// Inserts one entity and returns the value from InsertObjectAsync cast to int. If that
        /// value is not a boxed int, the cast throws InvalidCastException, which is logged and
        /// rethrown like any other failure.
        /// </summary>
        public async Task<int> AddNewLdapEntity(LdapEntity entity)
        {
            try
            {
                return (int)await InsertObjectAsync(entity);
            }
            catch (Exception e)
            {
                Logger.LogError(e, $"AddNewLdapEntity error. entity={entity}");
                throw;
            }
        }

        /// <summary>
        /// Inserts the whole list through one base-class call and returns the ids it reports. A
        /// failure is logged with the list's text and rethrown.
        /// </summary>
        public async Task<IList<int>> AddNewLdapEntitiesList(List<LdapEntity> entities)
        {
            try
            {
                return await InsertObjectsListAsync(entities);
            }
            catch (Exception e)
            {
                Logger.LogError(e, $"AddNewLdapEntities error. entity={entities}");
                throw;
            }
        }

        /// <summary>
        /// Saves the whole list with a single SaveObjectsListAsync call; condList is accepted but
        /// not read here.
        /// </summary>
        public async Task SaveLdapEntity(IList<LdapEntity> list, List<Func<LdapEntity, bool>> condList = null)
        {
            await SaveObjectsListAsync(list);
        }

        /// <inheritdoc />
        public async Task SaveLdapEntitiesBatch(IList<LdapEntity> list,
            List<Func<LdapEntity, bool>> condList = null)
        {
            // ToList copies the incoming IList so Utils.SplitToLists can work on a List, using
            // _batchCommitCount as the chunk size.
            List<List<LdapEntity>> lists = Utils.SplitToLists(list.ToList(), _batchCommitCount);
            // Chunks are saved one after another and awaited in turn; an exception in one chunk
            // stops the loop, so later chunks are not saved.
            foreach (List<LdapEntity> listItem in lists)
            {
                await SaveObjectsListAsyncBatch(listItem);
            }
        }

        /// <summary>
        /// Same chunked save as SaveLdapEntitiesBatch, applied to sync entities.
        /// </summary>
        public async Task SaveLdapSyncEntitiesBatch(IList<LdapSyncEntity> list,
            List<Func<LdapSyncEntity, bool>> condList = null)
        {
            List<List<LdapSyncEntity>> lists = Utils.SplitToLists(list.ToList(), _batchCommitCount);
            foreach (List<LdapSyncEntity> listItem in lists)
            {
                await SaveObjectsListAsyncBatch(listItem);
            }
        }


        /// <inheritdoc />
        public async Task SaveLdapEntities(IList<LdapEntity> list)
        {
            // Upserts one entity at a time, so a failure on one item is logged and the loop moves
            // on to the rest. The caller is never told which items failed.
            foreach (LdapEntity entity in list)
            {
                try
                {
                    await UpsertObjectAsync(entity);
                }
                catch (Exception e)
                {
                    Logger.LogError(e, $"SaveLdapEntities error: can't save entity {entity}");
                }
            }
        }

        /// <inheritdoc />
        public async Task SaveLdapSyncEntities(IList<LdapSyncEntity> list)
        {
            // Per-item upsert like SaveLdapEntities. When an item fails, its parent path is
            // checked first, so a missing parent is logged just before the save error itself.
            foreach (LdapSyncEntity syncEntity in list)
            {
                try
                {
                    await UpsertObjectAsync(syncEntity);
                }
                catch (Exception e)
                {
                    // Runs only after a failed upsert, to log whether the parent path exists; it
                    // never throws back into this loop.
                    await ValidateSyncEntityParent(syncEntity);
                    Logger.LogError(e, $"SaveLdapSyncEntities error: can't save sync entity {syncEntity}");
                }
            }
        }

        /// <summary>
        /// Looks up the parent sync entity by its Path. A missing parent raises an exception that
        /// the method's own catch logs. A null ParentLdapSyncEntity also ends up in that catch, as
        /// a NullReferenceException. Nothing is returned or rethrown, so the method is only
        /// diagnostic.
        /// </summary>
        private async Task ValidateSyncEntityParent(LdapSyncEntity syncEntity)
        {
            try
            {
                var parentsyncEntity = await GetLdapSyncEntityByPath(syncEntity.ParentLdapSyncEntity.Path);
                if (parentsyncEntity == null)
                {
                    throw new Exception("Wrong parent sync entity path: " + syncEntity.ParentLdapSyncEntity.Path);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, $"IsSyncEntityValid error: syncEntity={syncEntity}");
            }
        }

        /// <inheritdoc />
        public async Task SaveLdapSyncEntity(LdapSyncEntity syncEntity)
        {
            // No try/catch here, so upsert errors reach the caller unlogged by this class.
            await UpsertObjectAsync(syncEntity);
        }

        /// <inheritdoc />
        public async Task SaveLdapSyncEntitiesList(List<LdapSyncEntity> syncEntities)
        {
            // Passes the whole list to the base list upsert in one call.
            await UpserObjectsListAsync(syncEntities);
        }

        /// <inheritdoc />
        public async Task UpdateSyncEntitiesLastSyncDate(List<string> syncEntityPaths, DateTime lastSyncDate)
        {
            // Loads each sync entity by path, stamps the new LastSyncDate on it and saves all the
            // changed ones in one call. Paths that find nothing are skipped. Any exception, from a
            // lookup or the save, is logged and swallowed.
            try
            {
                var changedSyncEntities = new List<LdapSyncEntity>();
                foreach (string? path in syncEntityPaths)
                {
                    LdapSyncEntity syncEntity = await GetLdapSyncEntityByPath(path);
                    if (syncEntity != null)
                    {
                        syncEntity.LastSyncDate = lastSyncDate;
                        changedSyncEntities.Add(syncEntity);
                    }
                }

                // The save runs once, after the loop. A failure in any lookup therefore stops the
                // loop before this line, and no date is saved for any path.
                await SaveObjectsListAsync(changedSyncEntities);
            }
            catch (Exception e)
            {
                Logger.LogError(e, $"Unable to change Sync Entities last sync date. SyncEntitiesPaths={syncEntityPaths}");
            }
        }

        /// <summary>
        /// For each sync entity, loads its linked entity by id and sets LastSyncId to the sync
        /// entity's definition id, then saves. It is called before sync entities are deleted,
        /// because afterwards the link to the definition is gone.
        /// </summary>
        public async Task UpdateEntityLastSync(IList<LdapSyncEntity> list)
        {
            try
            {
                foreach (LdapSyncEntity? syncEntity in list)
                {
                    // syncEntity.Entity and LdapSyncDef are read on each item. A null in either
                    // throws, and that exception is logged by the outer catch, which ends the
                    // loop.
                    LdapEntity? entity = await GetEntityById(syncEntity.Entity.Id);
                    if (entity != null)
                    {
                        entity.LastSyncId = syncEntity.LdapSyncDef.SyncDefId;
                    }

                    // Saving happens once per item rather than in one batch, through the logged
                    // and rethrowing SaveLdapEntity. A throw here is caught below, so the
                    // remaining items are left unchanged.
                    await SaveLdapEntity(entity);
                }
            }
            catch (Exception e)
            {
                // The Select gives a lazy sequence, so the interpolated text holds that sequence's
                // type name, not the ids.
                Logger.LogError(e, $"Unable to change Entities last id. EntitiesId={list.Select(m => m.Entity.Id)}");
            }
        }

        /// <inheritdoc />
        public async Task UpdateEntitiesLastSyncDate(List<int> entityIds, DateTime lastSyncDate)
        {
            // Works like UpdateSyncEntitiesLastSyncDate, but keyed by entity id: ids with no row
            // are skipped, all found entities are saved together, and errors are logged, not
            // rethrown.
            try
            {
                var changedEntities = new List<LdapEntity>();
                foreach (int entityId in entityIds)
                {
                    LdapEntity entity = await GetEntityById(entityId);
                    if (entity != null)
                    {
                        entity.LastSyncDate = lastSyncDate;
                        changedEntities.Add(entity);
                    }
                }

                await SaveObjectsListAsync(changedEntities);
            }
            catch (Exception e)
            {
                Logger.LogError(e, $"Unable to change Entities last sync date. EntityIds={entityIds}");
            }
        }

        /// <inheritdoc />
        public async Task<IList<LdapEntity>> GetLdapEntities()
        {
            // Loads every LdapEntity with no filter.
            return await GetObjectsListAsync<LdapEntity>();
        }

        public async Task<IList<LdapEntity>> GetLdapEntities(Expression<Func<LdapEntity, bool>> predicate)
        {
            // Wraps the single predicate in the condition list that GetObjectsListAsync expects.
            return await GetObjectsListAsync<LdapEntity>(new List<Expression<Func<LdapEntity, bool>>>() { predicate });
        }

        /// <inheritdoc />
        public async Task<IList<LdapSyncEntity>> GetLdapSyncEntitiesByEntityId(int entityId)
        {
            // Returns every sync entity linked to the entity, which can be one per sync
            // definition.
            var conditions = new List<Expression<Func<LdapSyncEntity, bool>>>();
            conditions.Add(e => e.Entity.Id == entityId);
            return await GetObjectsListAsync(conditions);
        }

        /// <inheritdoc />
        public async Task<IList<LdapEntity>> GetLdapEntitiesByJalderenObjectId(int jalderenObjectId)
        {
            var conditions = new List<Expression<Func<LdapEntity, bool>>>();
            // Filters on BravatiaObjectId; the "jalderen" parameter name and this column are the
            // same value here.
            conditions.Add(e => e.BravatiaObjectId == jalderenObjectId);
            return await GetObjectsListAsync(conditions);
        }

        /// <inheritdoc />
        public async Task<IList<LdapEntity>> GetLdapEntitiesByEntityName(string entityName)
        {
            var conditions = new List<Expression<Func<LdapEntity, bool>>>();
            // Matches on both Name and EntityType, so only groups with that exact name are
            // returned; users or OUs with the same name are ignored.
            conditions.Add(e =>
                e.Name == entityName && e.EntityType == LdapEntityType.Group);
            return await GetObjectsListAsync(conditions);
        }

        /// <inheritdoc />
        public async Task DeleteEntitiesByJalderenObjectId(int jalderenObjectId)
        {
            // An empty or null result returns early, so DeleteObjectsAsync is never called with
            // nothing to delete.
            IList<LdapEntity> ldapEntities = await GetLdapEntitiesByJalderenObjectId(jalderenObjectId);
            if (ldapEntities == null || ldapEntities.Count == 0)
            {
                return;
            }

            await DeleteObjectsAsync(ldapEntities);
        }

        /// <inheritdoc />
        public async Task DeleteEntitiesByEntityName(string entityName)
        {
            // Deletes only groups, because the lookup it uses filters on LdapEntityType.Group.
            IList<LdapEntity> ldapEntities = await GetLdapEntitiesByEntityName(entityName);
            if (ldapEntities == null || ldapEntities.Count == 0)
            {
                return;
            }

            await DeleteObjectsAsync(ldapEntities);
        }

        /// <inheritdoc />
        public async Task DeleteEntitiesByLdapUniqueId(List<string> ldapUniqueIds)
        {
            // Every entity is loaded and then filtered in memory against the id list, so the cost
            // grows with the size of the whole table, not with the number of ids.
            IList<LdapEntity> entities = await GetObjectsListAsync<LdapEntity>();
            entities = entities.Where(e => ldapUniqueIds.Contains(e.LdapUniqueId)).ToList();
            if (!entities.IsNullOrEmpty())
            {
                await DeleteObjectsAsync(entities);
            }
        }

        /// <inheritdoc />
        public async Task DeleteSyncEntitiesByPath(List<string> syncEntityPaths)
        {
            // Loads all sync entities and filters by path in memory. Matches have their linked
            // entities stamped with LastSyncId first and are deleted afterwards.
            IList<LdapSyncEntity> syncEntities = await GetObjectsListAsync<LdapSyncEntity>();
            syncEntities = syncEntities.Where(e => syncEntityPaths.Contains(e.Path)).ToList();
            if (!syncEntities.IsNullOrEmpty())
            {
                await UpdateEntityLastSync(syncEntities);
                await DeleteObjectsAsync(syncEntities);
            }
        }

        /// <inheritdoc />
        public async Task<LdapEntity> GetEntityById(int id)
        {
            try
            {
                // Builds a list-based query on Id and takes the first row, so an unknown id gives
                // null rather than an exception. Query errors are logged and rethrown.
                var conditions = new List<Expression<Func<LdapEntity, bool>>>();
                conditions.Add(e => e.Id == id);
                var entities = await GetObjectsListAsync(conditions);
                return entities.FirstOrDefault();
            }
            catch (Exception e)
            {
                Logger.LogError(e, $"GetEntityById error. id={id}");
                throw;
            }
        }

        /// <inheritdoc />
        public async Task<LdapEntity> GetEntityByLdapUniqueId(string ldapUniqueId)
        {
            // Single-object lookup through the base GetObjectAsync; what happens with several
            // matches is decided there.
            Expression<Func<LdapEntity, bool>> cond = e => e.LdapUniqueId == ldapUniqueId;
            return await GetObjectAsync(cond);
        }

        /// <inheritdoc />
        public async Task<IList<LdapEntity>> GetEntitiesByLdapUniqueIds(List<string> ldapUniqueIds)
        {
            // One equality condition is added per id, and GetObjectsAsyncList combines them. An
            // empty id list passes no conditions.
            var conditions = new List<Expression<Func<LdapEntity, bool>>>();
            foreach (string ldapUniqueId in ldapUniqueIds)
            {
                conditions.Add(d => d.LdapUniqueId == ldapUniqueId);
            }

            return await GetObjectsAsyncList(conditions);
        }

        /// <inheritdoc />
        public async Task<IList<LdapSyncEntity>> GetLdapSyncEntitiesBySyncDef(SyncDef sync)
        {
            // These null locals exist only to name the query aliases; NHibernate reads them from
            // the lambda expressions and they are never assigned.
            LdapEntity ldapEntityAlias = null;
            LdapSyncEntity ldapSyncEntityAlias = null;

            try
            {
                CheckSessionFactory();
                using (var session = ApplicationSession.OpenSession())
                {
                    // The parent sync entity is eagerly fetched, so it can be read after the
                    // session is disposed. JoinAlias is an inner join by default, so sync entities
                    // with no linked Entity are left out.
                    var query = session.QueryOver<LdapSyncEntity>(() => ldapSyncEntityAlias)
                        .Fetch(s => s.ParentLdapSyncEntity).Eager
                        .JoinAlias(() => ldapSyncEntityAlias.Entity, () => ldapEntityAlias);
                    // A null sync, or one whose SyncDefId is 0, applies no definition filter, so
                    // every sync entity is returned.
                    if (sync != null && sync.SyncDefId != default)
                    {
                        // The association is compared through the SyncDef's identifier, which is
                        // why callers can pass a new SyncDef that has only SyncDefId set.
                        query = query.Where(() => ldapSyncEntityAlias.LdapSyncDef == sync);
                    }

                    return await query.ListAsync();
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Error GetLdapSyncEntities");
                throw;
            }
        }

        /// <inheritdoc />
        public async Task<List<ChangedEntity>> GetChangedEntities()
        {
            // For each entity, builds one RelatedSyncEntity per sync entity, holding the parent
            // entity's LdapUniqueId (null when there is no parent) and the definition id. An
            // entity linked to a top-level sync entity and to one under group G gets two items:
            // null and G's LdapUniqueId. The navigation properties are read after the loading call
            // has returned.
            return (await GetLdapEntities()).Select(entity => new
            {
                entity,
                parentsDns = entity.SyncEntities.Select(syncEntity => new RelatedSyncEntity()
                {
                    ParentEntityDn = syncEntity.ParentLdapSyncEntity?.Entity.LdapUniqueId,
                    SyncDefId = syncEntity.LdapSyncDef.SyncDefId,
                }).ToList()
            }).Select(a => new ChangedEntity()
                {
                    LdapUniqueId = a.entity.LdapUniqueId,
                    WhenChanged = a.entity.WhenChanged,
                    ParentEntitiesDns = a.parentsDns
                })
                .ToList();
        }

        /// <inheritdoc />
        public async Task<LdapSyncEntity> GetLdapSyncEntityByEntityId(int entityId)
        {
            // Returns a single sync entity for the entity id, although an entity can have one per
            // sync definition; which one comes back is decided by GetObjectAsync.
            Expression<Func<LdapSyncEntity, bool>> cond = e => e.Entity.Id == entityId;
            return await GetObjectAsync(cond);
        }

        /// <inheritdoc />
        public async Task<IList<LdapEntity>> GetEntitiesOfSync(int syncId)
        {
            LdapEntity? ldapEntityAlias = null;
            LdapSyncEntity? ldapSyncEntityAlias = null;

            // The session is disposed when the method returns, so the returned entities are
            // detached from it.
            CheckSessionFactory();
            using ISession session = ApplicationSession.OpenSession();
            // Inner-joins each entity to its sync entities and keeps the rows whose definition id
            // equals syncId. The result is the entities linked to that sync definition.
            return await session.QueryOver(() => ldapEntityAlias)
                .JoinQueryOver(() => ldapEntityAlias.SyncEntities, () => ldapSyncEntityAlias)
                .Where(() => ldapSyncEntityAlias.LdapSyncDef.SyncDefId == syncId).ListAsync<LdapEntity>();
        }


        public async Task<IList<LdapEntity>> GetEntitiesWithNullJalderenObjIdOfSync(int syncId)
        {
            LdapEntity? ldapEntityAlias = null;
            LdapSyncEntity? ldapSyncEntityAlias = null;

            CheckSessionFactory();
            using ISession session = ApplicationSession.OpenSession();
            // Same join as GetEntitiesOfSync, with an extra filter that treats a null and a 0
            // BravatiaObjectId alike as having no object id.
            return await session.QueryOver(() => ldapEntityAlias)
                .JoinQueryOver(() => ldapEntityAlias.SyncEntities, () => ldapSyncEntityAlias)
                .Where(() => ldapSyncEntityAlias.LdapSyncDef.SyncDefId == syncId &&
                             (ldapEntityAlias.BravatiaObjectId == null || ldapEntityAlias.BravatiaObjectId == 0)).ListAsync<LdapEntity>();
        }

        /// <inheritdoc />
        public async Task DeleteSyncEntities(IList<LdapSyncEntity> deleteList)
        {
            // Linked entities get their LastSyncId from these sync entities before the rows are
            // removed.
            await UpdateEntityLastSync(deleteList);
            await DeleteObjectsAsync(deleteList);
        }

        /// <inheritdoc />
        public async Task DeleteEntities(IList<LdapEntity> deleteList)
        {
            await DeleteObjectsAsync(deleteList);
        }

        /// <inheritdoc />
        public async Task DeleteAllLdapEntities()
        {
            // Sync entities are removed before entities because each sync entity points to an
            // entity through Entity. Both tables are cleared by name through
            // DeleteAllObjectsAsync, and the affected row counts are logged.
            Logger.LogInformation($"DeleteAllLdapEntities: Started Deleting all Sync Entities");
            int rowsaffected1 = await DeleteAllObjectsAsync(Utils.SyncEntityTableName);
            Logger.LogInformation(
                $"DeleteAllLdapEntities: Finished Deleting all Sync Entities. {rowsaffected1} were deleted.");
            Logger.LogInformation($"DeleteAllLdapEntities: Started  Deleting all Entities");
            int rowsaffected2 = await DeleteAllObjectsAsync(Utils.EntityTableName);
            Logger.LogInformation(
                $"DeleteAllLdapEntities: Finished Deleting all Entities. {rowsaffected2} were deleted.");
        }

        /// <summary>
        /// Counts synced sync entities for ldapEntityId that sit under the given parent entity, and
        /// returns true when the count is above zero. On any failure the error is logged and the
        /// initial true is returned.
        /// </summary>
        public async Task<bool> RelationExistsInOtherSyncs(int ldapEntityId, int? parentLdapEntityId)
        {
            bool result = true;

            LdapSyncEntity ldapSyncEntityAlias = null;
            LdapSyncEntity ldapSyncEntityAliasParents = null;

            try
            {
                CheckSessionFactory();
                using var session = ApplicationSession.OpenSession();
                
                // The parent join is an inner join, so sync entities with no parent sync entity
                // never match. With a null parentLdapEntityId, the match is on a parent sync
                // entity whose Entity is null.
                var query = session.QueryOver<LdapSyncEntity>(() => ldapSyncEntityAlias)
                    .JoinAlias(() => ldapSyncEntityAlias.ParentLdapSyncEntity, () => ldapSyncEntityAliasParents);

                // QueryOver.Where adds to the same query object, so these calls need not be
                // reassigned to query.
                query.Where(() => ldapSyncEntityAlias.Entity.Id == ldapEntityId);
                
                if (parentLdapEntityId != null)
                    query.Where(() => ldapSyncEntityAliasParents.Entity.Id == parentLdapEntityId);
                else
                    query.Where(() => ldapSyncEntityAliasParents.Entity == null);
                    
                // Only relations whose ShouldBeSync is RelationBuiltStatus.Synced are counted.
                query.Where(() => ldapSyncEntityAlias.ShouldBeSync == RelationBuiltStatus.Synced);

                int count = await query.RowCountAsync();
                result = (count != 0);
            }
            catch (Exception e)
            {
                Logger.LogError(e, "RelationExistsInOtherSyncs: Failed to check id relation exists in other syncs");
            }

            return result;
        }

        public bool AnyLdapEntity(Expression<Func<LdapEntity, bool>> expression)
        {
            // Existence check through the base ObjectExists; this call is synchronous.
            return ObjectExists(expression);
        }

        public bool AnyLdapSyncEntity(Expression<Func<LdapSyncEntity, bool>> expression)
        {
            return ObjectExists(expression);
        }

        /// <inheritdoc />
        public async Task UpdateEntitiesJalderenObject(List<JalderenSyncItem> items)
        {
            // A null or empty item list is a no-op.
            if (items == null || items.Count == 0)
            {
                return;
            }

            foreach (JalderenSyncItem item in items)
            {
                // Each item is loaded and saved separately. An id with no entity is skipped, and
                // an exception from a lookup or a save stops the loop, leaving the later items
                // unchanged.
                LdapEntity ldapEntity = await GetEntityById(item.EntityId);
                if (ldapEntity != null)
                {
                    ldapEntity.BravatiaObjectId = item.BravatiaObjectId;
                    ldapEntity.BravatiaObjectType = item.BravatiaObjectType;
                    await SaveLdapEntity(ldapEntity);
                }
            }
        }

        /// <inheritdoc />
        public async Task<int?> GetJalderenObjectIdByLdapUniqueId(string ldapId)
        {
            // Returns null both when no entity has this LdapUniqueId and when the entity's
            // BravatiaObjectId is null. Query errors are logged and rethrown.
            int? retVal = null;
            try
            {
                var conditions = new List<Expression<Func<LdapEntity, bool>>>();
                conditions.Add(e => e.LdapUniqueId == ldapId);
                IList<LdapEntity> entities = await GetObjectsListAsync(conditions);
                LdapEntity? entity = entities.FirstOrDefault();
                if (entity != null)
                {
                    retVal = entity.BravatiaObjectId;
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, "GetJalderenObjectIdByLdapUniqueId error. ldapId=" + ldapId);
                throw;
            }

            return retVal;
        }

        /// <inheritdoc />
        public async Task<LdapSyncEntity> GetLdapSyncEntityByPath(string path)
        {
            try
            {
                // Single-object lookup by Path; errors are logged with the path and rethrown.
                Expression<Func<LdapSyncEntity, bool>> cond = e => e.Path == path;
                return await GetObjectAsync(cond);
            }
            catch (Exception e)
            {
                Logger.LogError(e, "GetLdapSyncEntityByPath error. path=" + path);
                throw;
            }
        }

        /// <inheritdoc />
        public async Task<LdapSyncEntity> GetLdapSyncEntityByPathForBatch(string path)
        {
            try
            {
                // Same lookup as GetLdapSyncEntityByPath, but through the list query and
                // FirstOrDefault, so several matches give the first one and none gives null.
                var conditions = new List<Expression<Func<LdapSyncEntity, bool>>>();
                conditions.Add(e => e.Path == path);
                IList<LdapSyncEntity> entities = await GetObjectsListAsync(conditions);
                return entities.FirstOrDefault();
            }
            catch (Exception e)
            {
                Logger.LogError(e, "GetLdapSyncEntityByPath error. path=" + path);
                throw;
            }
        }

        /// <inheritdoc />
        public async Task<bool> UpdateRelationBuilt(string path, char newVal)
        {
            // An unknown path returns false without writing anything.
            LdapSyncEntity se = await GetLdapSyncEntityByPath(path);
            if (se == null)
            {
                return false;
            }

            // The comparison is made before the assignment so that it uses the old value. For
            // example, stored '1' and newVal '1' give false and nothing is saved.
            bool isChanged = (newVal != se.RelationBuiltInBravaTia);
            se.RelationBuiltInBravaTia = newVal;
            // LastSyncDate is updated on the loaded object every time, but it is persisted only
            // when RelationBuiltInBravaTia changed.
            se.LastSyncDate = DateTime.UtcNow;
            if (isChanged)
            {
                await UpsertObjectAsync(se);
            }

            return isChanged;
        }

        /// <inheritdoc />
        public async Task<List<int>> GetGroupIdsInDef(int entityId, int syncDefId)
        {
            List<int> retVal;
            try
            {
                // Collects the BravatiaObjectIds of the parent entities of the entity's sync
                // entities in one definition. For example, rows with no parent, with a parent
                // whose id is 42, and with a parent whose id is null give [42].
                var conditions = new List<Expression<Func<LdapSyncEntity, bool>>>();
                conditions.Add(e => e.Entity.Id == entityId && e.LdapSyncDef.SyncDefId == syncDefId);
                IList<LdapSyncEntity> entities = await GetObjectsListAsync(conditions);
                retVal = entities.Where(s => s.ParentLdapSyncEntity != null)
                    .Select(s => s.ParentLdapSyncEntity.Entity.BravatiaObjectId).Where(gId => gId.HasValue)
                    .Select(gid => gid.Value).ToList();
            }
            catch (Exception e)
            {
                Logger.LogError(e,
                    $"GetGroupIdsInDef error. entityId={entityId}, syncDefId={syncDefId}");
                throw;
            }

            return retVal;
        }

        public async Task<IList<EntityLastSyncedByDto>> GetAllRelationsForMultipleEntities(List<int> entityIds)
        {
            IList<EntityLastSyncedByDto> filteredSyncEntities = new List<EntityLastSyncedByDto>();

            try
            {
                CheckSessionFactory();
                using var session = ApplicationSession.OpenSession();
                // The entity id filter goes into the LINQ query, and ProjectTo maps the rows to
                // EntityLastSyncedByDto through the mapper configuration.
                var query = session.Query<LdapSyncEntity>()
                    .Where(s => entityIds.Contains(s.Entity.Id));

                var entities = await query.ProjectTo<EntityLastSyncedByDto>(_mapper.ConfigurationProvider).ToListAsync();

                // Keeps one DTO per entity: the one with the latest LastSyncDate. An entity with
                // two rows, from two definitions, returns only the row synced more recently.
                filteredSyncEntities = entities.GroupBy(s =>
                        // One entity could be linked to multiple def.
                        s.EntityId)
                    .Select(g => g.OrderByDescending(s => s.LastSyncDate).First()).ToList();
            }
            catch (Exception e)
            {
                // Errors are logged and an empty list is returned instead of a partial result.
                Logger.LogError(e,
                    $"GetAllRelationsForMultipleEntities: Failed to retrieve relations for Entities: {entityIds}");
            }

            return filteredSyncEntities;
        }

        /// <inheritdoc />
        public async Task<IList<LdapEntityDto>> GetLdapEntityDto()
        {
            // Loads the DTO type directly through the base list query, with no mapping step.
            return await GetObjectsListAsync<LdapEntityDto>();
        }

        /// <inheritdoc />
        public async Task<PaginatedList<LdapEntityWithSyncNameDto>> GetPaginatedLdapEntities(
            LdapEntitiesRequestFilter filter,
            PaginatedRequestParameters parameters)
        {
            // The handler builds the filters and sort order from the request, and the four-type
            // overload projects the entities to LdapEntityWithSyncNameDto through the SyncJobData
            // and projection types.
            var paginatedRequestHandler = new EntityPaginatedRequestHandler(parameters, filter);

            return await GetPaginatedProjectedObjectListAsync<LdapEntity, LdapEntityWithSyncNameDto,
                SyncJobData, EntityProjectionForPaginatedRequestDto>(
                    parameters,
                    _mapper,
                    paginatedRequestHandler);
        }

        public async Task<IList<LdapSyncEntity>> GetLdapSyncEntities()
        {
            // Both conditions are passed, so only sync entities with a definition and an entity
            // set are returned.
            var conditions = new List<Expression<Func<LdapSyncEntity, bool>>> { e => e.LdapSyncDef != null, e => e.Entity != null };
            return await GetObjectsListAsync(conditions);
        }
        
        public async Task<PaginatedList<LdapRelationDto>> GetPaginatedLdapSyncEntities(
            LdapEntitiesRequestFilter filter,
            PaginatedRequestParameters parameters)
        {
            // Unlike the entity version, the handler's SortExpression and Filters are passed
            // separately to the two-type projection overload.
            var paginatedRequestHandler = new SyncEntityPaginatedRequestHandler(parameters, filter);

            return await GetPaginatedProjectedObjectListAsync<LdapSyncEntity, LdapRelationDto>(
                parameters,
                _mapper,
                paginatedRequestHandler.SortExpression,
                paginatedRequestHandler.Filters);
        }

        /// <inheritdoc />
        public async Task DeleteEntitiesSyncEntitiesBySyncDef(int syncDefId)
        {
            // Only entities with no BravatiaObjectId that are linked to no other definition are
            // deleted; the sync entities are not touched here.
            IList<LdapEntity> entities = await GetEntitiesOfSync(syncDefId);
            if (entities == null || entities.Count == 0)
            {
                Logger.LogInformation("DeleteEntitiesSyncEntitiesBySyncDef: no entities for this sync def");
                return;
            }

            await DeleteEntitiesNotRelatedToOtherSyncs(syncDefId, entities);
        }

        /// <inheritdoc />
        public async Task DeleteSyncEntitiesByEntityId(int entityId)
        {
            // An entity with no sync entities returns early. Otherwise its linked entity gets
            // LastSyncId stamped before the rows are deleted.
            IList<LdapSyncEntity> syncEntList = await GetLdapSyncEntitiesByEntityId(entityId);
            if (syncEntList == null || syncEntList.Count == 0)
            {
                return;
            }

            await UpdateEntityLastSync(syncEntList);
            await DeleteObjectsAsync(syncEntList);
        }

        /// <inheritdoc />
        public async Task ResetSyncDef(int syncDefId)
        {
            // Removes every sync entity of the definition, after stamping linked entities; the
            // entities themselves stay.
            await DeleteSyncEntitiesBySyncDefId(syncDefId);
        }

        private async Task<bool> DeleteEntitiesNotRelatedToOtherSyncs(int syncDefId, ICollection<LdapEntity> entities)
        {
            // found reports whether at least one entity was queued for deletion, matching
            // list.Count > 0.
            bool found = false;
            var list = new List<LdapEntity>();
            if (entities == null || entities.Count == 0)
            {
                return false;
            }

            foreach (var entity in entities)
            {
                try
                {
                    // An entity with a non-zero BravatiaObjectId is always kept; null and 0 both
                    // let it through to the next check.
                    if (entity.BravatiaObjectId is not null and not 0)
                    {
                        continue;
                    }
                    
                    // An entity also linked to another definition is kept. For example, an entity
                    // linked to definitions 3 and 5 survives a cleanup of 3, and one linked only
                    // to 3 is deleted.
                    if (entity.SyncEntities.Any(x => x.LdapSyncDef.SyncDefId != syncDefId))
                    {
                        continue;
                    }

                    list.Add(entity);
                    found = true;
                }
                catch (Exception e)
                {
                    // A failure while checking one entity, such as reading its SyncEntities, is
                    // logged as a warning and that entity is left out of the delete.
                    Logger.LogWarning($"DeleteEntitiesNotRelatedToOtherSyncs warning: syncDefId={syncDefId}, entity={entity.Name}. Continue executing. {e.Message}");
                }
            }

            if (list.Count > 0)
            {
                // All qualifying entities are deleted in one call after the loop, so a per-entity
                // failure above does not stop the deletion of the others.
                await DeleteObjectsAsync(list);
            }

            return found;
        }

        private async Task DeleteSyncEntitiesBySyncDefId(int syncDefId)
        {
            // A SyncDef built with only its id is enough, because the query compares the
            // association by identifier.
            var syncDef = new SyncDef { SyncDefId = syncDefId };
            IList<LdapSyncEntity> syncEntList = await GetLdapSyncEntitiesBySyncDef(syncDef);
            if (syncEntList == null || syncEntList.Count == 0)
            {
                return;
            }

            // The order matches the other delete paths: entities get LastSyncId stamped first,
            // then the sync entities are removed.
            await UpdateEntityLastSync(syncEntList);
            await DeleteObjectsAsync(syncEntList);
        }

        /// <summary>
        /// Delete sync entities which belong to sync def with sync def id, and whose relation was not built in BravaTia.
        /// </summary>
        private async Task DeleteSyncEntitiesWithoutRelationBuiltBySyncDefId(int syncDefId)
        {
            // The definition's sync entities are loaded the same way as in
            // DeleteSyncEntitiesBySyncDefId, but linked entities are not stamped before the
            // delete.
            var syncDef = new SyncDef { SyncDefId = syncDefId };
            IList<LdapSyncEntity> syncEntList = await GetLdapSyncEntitiesBySyncDef(syncDef);
            if (syncEntList == null || syncEntList.Count == 0)
            {
                return;
            }

            // Only a RelationBuiltInBravaTia of '1' counts as built. Every other value is deleted.
            List<LdapSyncEntity> delList = syncEntList.Where(s => s.RelationBuiltInBravaTia != '1').ToList();
            // When every relation is built, nothing is deleted.
            if (delList.Count == 0)
            {
                return;
            }

            await DeleteObjectsAsync(delList);
        }

        public async Task DeleteEntityWithNullJalderenObjIdBySyncDef(int syncDefId)
        {
            // The loaded entities already have a null or 0 BravatiaObjectId. The shared helper
            // checks that again and also keeps any entity that is linked to another definition.
            IList<LdapEntity> entities = await GetEntitiesWithNullJalderenObjIdOfSync(syncDefId);
            if (entities == null || entities.Count == 0)
            {
                return;
            }
            
            Logger.LogInformation(
                $"DeleteEntityWithNullJalderenObjIdBySyncDef: Delete process started, got {entities.Count} entities for SyncDefId {syncDefId} with BravatiaObjectId = null");

            // The bool returned by the helper is not used; the finishing log runs whether or not
            // anything was deleted.
            await DeleteEntitiesNotRelatedToOtherSyncs(syncDefId, entities);

            Logger.LogInformation($"DeleteEntityWithNullJalderenObjIdBySyncDef finished for SyncDefId {syncDefId}");
        }
    }
}
