/*
 * Reads, enriches and deletes sync definitions through the inherited DalBase query helpers, and
 * hands job lookups and job deletion to the injected sync-job data access. Entity reads turn the
 * stored cycle JSON into a Cycle object and fill in the attribute list from domain-type config
 * when a definition has none. Projected and paginated reads map to DTOs, then attach running,
 * status and last-failure details from one batched job query. Deletion removes a definition's sync
 * entities first, then its jobs, then the definition rows.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Dal.Infrastructure;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.DTOs.SyncDefinitions;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface.Dal;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.Pagination;
using BravaTia.Ldap.Models.Pagination.Handlers;
using BravaTia.Ldap.Models.SyncDefinition;
using System.Linq;
using System.Linq.Expressions;

namespace BravaTia.Ldap.Dal.DataAccess
{
    public class DalSyncDef : DalBase, IDalSyncDef
    {
        /// <summary>
        /// Used to read jobs per definition and to delete a definition's jobs before the definition
        /// itself.
        /// </summary>
        private readonly IDalSyncJob _dalSyncJob;
        private readonly IMapper _mapper;
        /// <summary>
        /// Supplies the default attribute list for a domain server type when a definition stores
        /// none.
        /// </summary>
        private readonly IDalConfig _dalConfig;

        public DalSyncDef(
            ILogger<DalSyncDef> logger,
            SessionFactoryBuilder applicationSession,
            IDalSyncJob dalSyncJob,
            IDalConfig dalConfig,
            IMapper mapper) :
            base(logger, applicationSession)
        {
            _dalSyncJob = dalSyncJob;
            _mapper = mapper;
            _dalConfig = dalConfig;
        }

        /// <summary>
        /// A null filter makes the filter list null; DeleteAllSyncDef relies on this call with
        /// null. Each definition then gets its own job query, so the cost grows with the number of
        /// definitions.
        /// </summary>
        public async Task<IList<SyncDef>> GetSyncDefList(SyncDefFilter filter)
        {
            var syncDefs = await GetObjectsListAsync(CreateSyncDefFiltersWithoutPagination(filter));

            foreach (var sync in syncDefs)
            {
                sync.HasRunningJobs = await HasRunningJobs(sync.SyncDefId);
                //Sets cycle attribute with configured sync cycle.
                SetSyncCycle(sync);
                await SetAttributesList(sync);
            }
            return syncDefs;
        }

        /// <summary>
        /// Attributes are filled before job information is attached; the returned list is new, but
        /// it holds the same DTO objects.
        /// </summary>
        public async Task<IList<GetSyncDefDto>> GetProjectedSyncDefList(SyncDefFilter syncDefFilter)
        {
            var filter = CreateSyncDefFiltersWithoutPagination(syncDefFilter);
            var syncDefDtos = await GetProjectedObjectListAsync<SyncDef, GetSyncDefDto>(_mapper, filter);
            await SetAttributesToSyncDefDtos(syncDefDtos);

            return await GetSyncDefDtosWithJobInformation(syncDefDtos);
        }

        public async Task<PaginatedList<GetSyncDefDto>> GetPaginatedSyncDefList(
            SyncDefFilter syncDefFilter,
            PaginatedRequestParameters parameters)
        {
            // The handler turns the paging parameters and the filter into the sort expression and
            // predicate list used by the query.
            var handler = new SyncDefPaginatedRequestHandler(parameters, syncDefFilter);
            var syncDefDtos = await GetPaginatedProjectedObjectListAsync<SyncDef, GetSyncDefDto>(
                parameters,
                _mapper,
                handler.SortExpression,
                handler.Filters);

            // Job information is fetched only for the ids on the current page, so the batched job
            // query stays page-sized.
            syncDefDtos.Items = await GetSyncDefDtosWithJobInformation(syncDefDtos.Items.ToList());

            return syncDefDtos;
        }

        public async Task<SyncDef> GetSyncDefByName(string name)
        {
            Expression<System.Func<SyncDef, bool>> whereClause = (e) => e.Name.ToLower() == name.ToLower();

            return await GetObjectAsync(whereClause);
        }

        public async Task<SyncDef> GetSyncDefById(int id)
        {
            var syncDef = await GetObjectAsync<SyncDef>(s => s.SyncDefId == id);

            if (syncDef != null)
            {
                // Escaping runs only when StartPath contains a slash and the domain type is
                // neither FreeIpa nor Workspace. Domain is dereferenced here, so a loaded
                // definition is expected to carry its domain.
                if (!string.IsNullOrEmpty(syncDef.StartPath) &&
                        syncDef.StartPath.Contains("/") &&
                        syncDef.Domain.Type != LdapServerType.FreeIpa &&
                        syncDef.Domain.Type != LdapServerType.Workspace)
                {
                    //Fixing the / occurence in OU names for
                    //proper recognition in the UI when we get a sync with such path.
                    var ouRegex = Regex.Match(syncDef.StartNodePath, @"(OU=(.*),)").Value;
                    // The greedy pattern runs to the last comma, e.g. "OU=A/B,DC=x,DC=y" matches
                    // "OU=A/B,DC=x,", which becomes "OU=A\/B,DC=x,".
                    var newOuRegex = !string.IsNullOrEmpty(ouRegex) ? ouRegex.Replace("/", "\\/") : ouRegex;
                    syncDef.StartNodePath = syncDef.StartNodePath.Replace(ouRegex, newOuRegex);
                    // Every slash is escaped, e.g. "Corp/Sales" becomes "Corp\/Sales".
                    syncDef.StartPath = syncDef.StartPath.Replace("/", "\\/");
                }

                //Sets cycle attribute with configured sync cycle.
                SetSyncCycle(syncDef);
                await SetAttributesList(syncDef);
            }

            return syncDef;
        }

        public async Task<int> AddNewSyncDef(SyncDef sync)
        {
            return await InsertObjectAsync(sync);
        }

        public async Task<int> UpdateSyncDef(SyncDef sync)
        {
            // Returns the id held on the passed object rather than a value from the upsert.
            await UpsertObjectAsync(sync);

            return sync.SyncDefId;
        }

        /// <summary>
        /// Goes through GetSyncDefList, so matching definitions are also enriched with job, cycle
        /// and attribute data before each is deleted by the object overload.
        /// </summary>
        public async Task DeleteSyncDefByDomainId(int domainId)
        {
            var syncsToDelete =
                await GetSyncDefList(new SyncDefFilter { Domain = new LdapDomain { DomainId = domainId } });

            if (syncsToDelete == null || syncsToDelete.Count == 0)
                return;

            foreach (var syncDef in syncsToDelete)
            {
                await DeleteSyncDefAsync(syncDef);
            }
        }

        public async Task DeleteSyncDefAsync(int syncDefId)
        {
            var syncDef = await GetObjectAsync<SyncDef>(d => d.SyncDefId == syncDefId);

            // Dependent sync entities and jobs are removed before the definition row.
            await DeleteSyncEntitiesBySyncDefId(syncDefId);
            await _dalSyncJob.DeleteJobsBySyncDefId(syncDefId);
            await DeleteObjectAsync(syncDef);
            Logger.LogInformation($"DeleteSync: syncDef {syncDef} was deleted");
        }

        public async Task DeleteSyncDefAsync(SyncDef syncDef)
        {
            await DeleteSyncEntitiesBySyncDefId(syncDef.SyncDefId);
            await _dalSyncJob.DeleteJobsBySyncDefId(syncDef.SyncDefId);
            await DeleteObjectAsync(syncDef);
            Logger.LogInformation($"DeleteSync: syncDef {syncDef} was deleted");
        }

        public async Task DeleteMultipleSyncDefsAsync(IEnumerable<int> syncIds)
        {
            // Loads each id with a separate query.
            var syncDefs = await syncIds.SelectAsync(
                async (i) =>
                    await GetObjectAsync<SyncDef>(d => d.SyncDefId == i));
            foreach (var sync in syncDefs)
            {
                await DeleteSyncEntitiesBySyncDefId(sync.SyncDefId);
                await _dalSyncJob.DeleteJobsBySyncDefId(sync.SyncDefId);
            }
            // All definitions are deleted in one call, after the children of every one of them are
            // gone.
            await DeleteObjectsAsync(syncDefs.ToList());
            // Ids are joined with commas, e.g. "Syncs from 3, 7 list were deleted."
            Logger.LogInformation($"Syncs from {(syncIds == null ? null : string.Join(", ", syncIds))} list were deleted.");
        }

        public bool Any(Expression<System.Func<SyncDef, bool>> expression)
        {
            return ObjectExists(expression);
        }

        /// <summary>
        /// True only when at least one job is not Pending; a null or empty list gives false. E.g.
        /// [Pending, Pending] gives false, [Pending, JobsCreated] gives true.
        /// </summary>
        public async Task<bool> HasRunningJobs(int syncDefId)
        {
            var syncJobs = await _dalSyncJob.GetJobsBySyncDef(syncDefId);

            return syncJobs?.Count > 0 ? syncJobs.Where(j => j.Status != SyncJobStatus.Pending).Any() : false;
        }

        public async Task<bool> HasAnyJobs(int syncDefId)
        {
            var syncJobs = await _dalSyncJob.GetJobsBySyncDef(syncDefId);

            // Any job counts whatever its status; a null list compares as not greater than zero
            // and gives false.
            return syncJobs?.Count > 0;
        }

        public async Task SetSyncDefAlertByAgentId(int agentId, bool enabled)
        {
            var filter = new SyncDefFilter()
            {
                Agent = new LdapAgentConfig
                {
                    AgentId = agentId
                }
            };
            // The definitions passed to the upsert below carry the cycle and attribute values
            // filled in by GetSyncDefList.
            var syncs = await GetSyncDefList(filter);
            
            if (syncs == null || syncs.Count == 0)
            {
                Logger.LogDebug($"SetAlertByAgentId: no sync definitions assigned to agent {agentId}");
                return;
            }

            foreach (var sync in syncs)
            {
                sync.AlertEnabled = enabled;
                await UpdateSyncDef(sync);
                Logger.LogDebug($"SetAlertByAgentId: Set alert {enabled} for sync {sync.SyncDefId}");
            }
        }

        public async Task<bool> SyncHasNonDeleteJobs(int syncDefId)
        {
            var syncJobs = await _dalSyncJob.GetJobsBySyncDef(syncDefId);
            // Relies on enum order: every status at or above JobsCreated counts.
            return syncJobs.Any(job => job.Status >= SyncJobStatus.JobsCreated);
        }

        public async Task<bool> SyncHasSyncNowJobs(int syncDefId)
        {
            var syncJobs = await _dalSyncJob.GetJobsBySyncDef(syncDefId);
            // A sync-now job is recognised as a Pending job with EntityId 0.
            return syncJobs.Where(j => j.Status == SyncJobStatus.Pending && j.EntityId == 0).Any();
        }

        public async Task DeleteAllSyncDef()
        {
            var syncList = await GetSyncDefList(null);

            foreach (var sync in syncList)
            {
                await DeleteSyncEntitiesBySyncDefId(sync.SyncDefId);
                await _dalSyncJob.DeleteJobsBySyncDefId(sync.SyncDefId);
            }

            await DeleteObjectsAsync(syncList);
        }

        /// <summary>
        /// Returns null for a null filter, otherwise one predicate per set field, so an empty
        /// filter yields an empty list. The lambdas capture the filter object, so its values are
        /// read when the expressions are evaluated.
        /// </summary>
        private List<Expression<System.Func<SyncDef, bool>>> CreateSyncDefFiltersWithoutPagination(SyncDefFilter filter)
        {
            if (filter == null)
                return null;

            var filters = new List<Expression<System.Func<SyncDef, bool>>>();

            if (filter.SyncDefId.HasValue)
                filters.Add(x => x.SyncDefId == filter.SyncDefId);

            if (filter.Agent != null)
                filters.Add(x => x.Agent == filter.Agent);

            if (filter.Domain != null)
                filters.Add(x => x.Domain == filter.Domain);

            // Whatever the Enabled value, this predicate keeps only definitions whose Enabled is
            // '1'.
            if (filter.Enabled != null)
                filters.Add(x => x.Enabled == '1');

            return filters;
        }

        private void SetSyncCycle(SyncDef sync)
        {
            // A null or empty JSON leaves Cycle as it was.
            if (string.IsNullOrEmpty(sync.SyncCycleJson))
                return;
            sync.Cycle = JsonConvert.DeserializeObject<SyncCycle>(sync.SyncCycleJson);
        }

        public async Task SetAttributesList(SyncDef sync)
        {
            // A stored attribute list is kept; only an empty one is filled from config.
            if (!string.IsNullOrEmpty(sync.AttributesToSync))
                return;
            sync.AttributesToSync = await _dalConfig.GetAttributesByDomain(sync.Domain.Type);
        }

        private async Task DeleteSyncEntitiesBySyncDefId(int syncDefId)
        {
            // Entities are matched through their LdapSyncDef reference.
            var whereClauses = new List<Expression<System.Func<LdapSyncEntity, bool>>>
            {
                s => s.LdapSyncDef.SyncDefId == syncDefId
            };
            
            var entities = await GetObjectsListAsync(whereClauses);
            await DeleteObjectsAsync(entities);
        }

        private async Task<IList<GetSyncDefDto>> GetSyncDefDtosWithJobInformation(IList<GetSyncDefDto> syncDefs)
        {
            // One job query and one history query cover every definition in the list.
            var syncDefIds = syncDefs.Select(s => s.SyncDefId).ToList();
            var jobs = await _dalSyncJob.GetJobsForSyncDefList(syncDefIds, _mapper);
            var jobHistory = await _dalSyncJob.GetLastSyncJobHistoryForSyncs(syncDefIds);
            
            return syncDefs.Select(s =>
            {
                // Same rule as HasRunningJobs: any job that is not Pending.
                s.HasRunningJobs = jobs.Any(j => j.SyncDefId == s.SyncDefId && j.Status != SyncJobStatus.Pending);
                // Takes the first matching job in the order returned; stays null when the
                // definition has no jobs.
                s.SyncJobStatus = jobs
                    .FirstOrDefault(j => j.SyncDefId == s.SyncDefId)
                    ?.Status;
                // True only when the definition has no current jobs and its history holds a Failed
                // entry. E.g. definition 5 with no jobs and a Failed history entry gives true; one
                // Pending job for it gives false.
                s.HasFailedLastJob = jobs.All(j => j.SyncDefId != s.SyncDefId) &&
                                     jobHistory.Any(h => h.SyncDefId == s.SyncDefId && h.Status == SyncJobStatus.Failed);
                return s;
            }).ToList();
        }

        /// <summary>
        /// Each DTO without attributes costs an extra load of the full entity to learn its domain
        /// type.
        /// </summary>
        private async Task SetAttributesToSyncDefDtos(IList<GetSyncDefDto> syncDefs)
        {
            foreach (var sync in syncDefs)
            {
                if (string.IsNullOrEmpty(sync.AttributesToSync))
                {
                    var syncDef = await GetObjectAsync<SyncDef>(s => s.SyncDefId == sync.SyncDefId);
                    sync.AttributesToSync = await _dalConfig.GetAttributesByDomain(syncDef.Domain.Type);
                }
            }
        }
    }
}
