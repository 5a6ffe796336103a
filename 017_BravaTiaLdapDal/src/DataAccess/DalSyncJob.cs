/*
 * Reads and writes sync jobs and their status history through NHibernate, and deletes jobs
 * together with their scan results. Every save or insert of a job stamps the update time and local
 * IP, then adds a SyncJobHistory row, so the history holds one row per status change. The history
 * views rebuild each job's run from those rows. Rows are grouped per job and sync definition,
 * ordered by status, and the lowest and highest status rows give the start, end and final status.
 * Paging and filtering of that view happen in memory after the whole history is loaded. Delete
 * methods remove scan results through the injected scan-result DAL before removing the job row.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Linq;
using NHibernate.Transform;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Dal.Infrastructure;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.DTOs.DbProjections.SyncJobs;
using BravaTia.Ldap.Models.DTOs.SyncHistory;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface.Dal;
using BravaTia.Ldap.Models.Pagination;
using BravaTia.Ldap.Models.Pagination.Handlers;
using BravaTia.Ldap.Models.Request;

namespace BravaTia.Ldap.Dal.DataAccess
{
    /// <summary>
    /// Manage all the sync job dal API 
    /// </summary>
    public class DalSyncJob : DalBase, IDalSyncJob
    {
        /// <summary>
        /// Used only by DeleteJobAsync to remove a job's scan results before the job itself is
        /// deleted.
        /// </summary>
        private readonly IDalScanResult _dalScanResult;
        /// <summary>
        /// Maps history entities and grouped records to DTOs; the projection methods take their own
        /// mapper argument instead.
        /// </summary>
        private readonly IMapper _mapper;

        public DalSyncJob(ILogger<DalSyncJob> logger, SessionFactoryBuilder applicationSession, IDalScanResult dalScanResult, IMapper mapper)
            : base(logger, applicationSession)
        {
            _dalScanResult = dalScanResult;
            _mapper = mapper;
        }

        /// <summary>
        /// Save the job data for every update (the entountered error and the job status) 
        /// </summary>
        public async Task SaveJobAsync(SyncJobData job)
        {
            this.Logger.LogInformation($"SaveJobAsync job {job.JobId} with StatusUpdate={job.Status}");
            // Stamping happens before the clone, so the stored copy carries the new update time
            // and IP.
            SetIpAndDate(job);
            // The clone's StructureResult is blanked, so the upsert writes an empty value while
            // the caller's object keeps its structure result.
            var jobData = job.DeepClone();
            jobData.StructureResult = string.Empty;
            // The upsert and the history insert run concurrently and are not tied together by a
            // transaction; the history row is built from the original job.
            await Task.WhenAll(this.UpsertObjectAsync<SyncJobData>(jobData, true),
                               this.AddJobHistory(job));
        }


        /// <summary>
        /// Save the job data for every update (the entountered error and the job status) 
        /// </summary>
        public async Task<int> AddNewJobAsync(SyncJobData job)
        {
            SetIpAndDate(job);
            // The insert must come first because the history row needs the generated id; JobId is
            // written back so the caller's object and the history both carry it.
            int id = await this.InsertObjectAsync<SyncJobData>(job);
            job.JobId = id;
            await this.AddJobHistory(job);
            return job.JobId;
        }

        private static void SetIpAndDate(SyncJobData job)
        {
            job.JobUpdateDate = DateTime.UtcNow;
            job.LdapServiceIp = Utils.GetLocalIpAddress();
        }


        /// <summary>
        /// The history row's UpdateDate comes from its own UtcNow call, so it can differ slightly
        /// from the job's JobUpdateDate.
        /// </summary>
        public async Task AddJobHistory(SyncJobData job)
        {
            var jobHistory = new SyncJobHistory()
            {
                JobId = job.JobId,
                Status = job.Status,
                SyncDefId = job.SyncDefId,
                UpdateDate = DateTime.UtcNow,
                
                ErrorMessage = job.ErrorMessage
            };
            await this.InsertObjectAsync<SyncJobHistory>(jobHistory);
        }

        /// <summary>
        /// Return all jobs or a job by id
        /// </summary>
        public async Task<IList<SyncJobData>> GetJobsAsync(int jobId = 0)
        {
            var filters = new List<System.Linq.Expressions.Expression<Func<SyncJobData, bool>>>();

            // A jobId of 0 adds no filter, so every job is returned.
            if (jobId != 0)
            {
                filters.Add(x => x.JobId == jobId);
            }

            return await this.GetObjectsListAsync(filters);
        }

        public async Task<SyncJobData?> GetJobByIdAsync(int jobId)
        {
            // Passing 0 returns the first of all jobs rather than nothing, because GetJobsAsync
            // treats 0 as no filter.
            return (await this.GetJobsAsync(jobId)).FirstOrDefault();
        }

        /// <summary>
        /// Return a joblist by the job state
        /// </summary>
        public async Task<IList<SyncJobData>> GetJobsByStatus(SyncJobStatus status)
        {
            var filters = new List<System.Linq.Expressions.Expression<Func<SyncJobData, bool>>>
            {
                x => (int)x.Status == (int)status,
            };
            return await this.GetObjectsListAsync(filters);
        }

        public async Task<List<SyncJobHistoryStageDto>> GetSyncHistoryDetailsByJobId(long jobId)
        {
            CheckSessionFactory();

            try
            {
                using (var session = ApplicationSession.OpenSession())
                {
                    // Returns every history row for the job, one per recorded status change, in no
                    // explicit order.
                    IQueryable<SyncJobHistory> query = session.Query<SyncJobHistory>().Where(x => x.JobId == jobId);
                    
                    List<SyncJobHistory> syncHistory = await query.ToListAsync();                    
                    return _mapper.Map<List<SyncJobHistoryStageDto>>(syncHistory);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Error GetSyncHistoryDetailsByJobId");
                throw;
            }
            
        }

        public async Task<PaginatedList<SyncJobHistoryDto>> GetJobsForSyncHistory(SyncHistoryRequestFilter filter, PaginatedRequestParameters parameters)
        {
            CheckSessionFactory();

            try
            {
                var handler = new SyncJobHistoryPaginatedRequestHandler(parameters, filter);
                var filters = handler.Filters;
                var sortExpression = handler.SortExpression;
                using (var session = ApplicationSession.OpenSession())
                {
                    // The whole grouped history is loaded for the session, so the filters, sort
                    // and paging below work on objects in memory.
                    var jobHistoryDetailed = await GetFullSyncHisotory(session);

                    if (!filters.IsNullOrEmpty())
                    {
                        // Each filter expression is compiled and applied with LINQ to Objects;
                        // chaining Where calls means a record must satisfy every filter.
                        jobHistoryDetailed = filters.Aggregate(jobHistoryDetailed,
                                            (current, expression) => current.Where(expression.Compile()));
                    }

                    // The total is counted after filtering but before paging, so it reflects all
                    // matching records, not just the current page.
                    var totalRecordsCount = jobHistoryDetailed.Count();

                    if (sortExpression != null)
                    {
                        // Without a sort expression, records keep the order produced by the
                        // grouping.
                        jobHistoryDetailed = parameters.OrderDir == OrderDir.Asc
                                     ? jobHistoryDetailed.OrderBy(sortExpression.Compile())
                                     : jobHistoryDetailed.OrderByDescending(sortExpression.Compile());
                    }

                    // Called with the filtered total before the offset is computed, so whatever
                    // page number it leaves in parameters is the one Skip uses.
                    PaginationParameters.CalculateCurrentPage(parameters, totalRecordsCount);

                    // Example: PageNumber 3 and PageSize 20 skip 40 records and take up to 20.
                    var entityList = jobHistoryDetailed
                                    .Skip((parameters.PageNumber - 1) * parameters.PageSize)
                                    .Take(parameters.PageSize)
                                    .ToList();


                    return new PaginatedList<SyncJobHistoryDto>(_mapper.Map<List<SyncJobHistoryDto>>(entityList),
                              totalRecordsCount, parameters.PageNumber, parameters.PageSize);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Error GetJobsForSyncHistory");
                throw;
            }
        }

        public async Task<IList<SyncJobHistoryDto>> GetFullSyncJobHistory()
        {
            CheckSessionFactory();

            try
            {
                using (var session = ApplicationSession.OpenSession())
                {
                    // Returns every grouped job run without filtering or paging.
                    var jobHistoryDetailed = await GetFullSyncHisotory(session);
                    return _mapper.Map<IList<SyncJobHistoryDto>>(jobHistoryDetailed);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Error GetFullSyncJobHistory");
                throw;
            }
        }

        public async Task<IList<SyncJobData>> GetJobsByStatusAndAssign(List<SyncJobStatus> statuses)
        {
            // Read once so every claimed job gets the same IP.
            var ip = Utils.GetLocalIpAddress();

            CheckSessionFactory();
            IList<SyncJobData> ls;
            using (ISession s = ApplicationSession.OpenSession())
            {
                // Reading and updating run in one transaction, so the jobs are claimed together
                // or, on error, rolled back.
                using (var tx = s.BeginTransaction())
                {
                    try
                    {
                        ls = await s.Query<SyncJobData>()
                                    .Where(x => statuses.Contains(x.Status))
                                    .ToListAsync();
                        foreach (var sj in ls)
                        {
                            sj.LdapServiceIp = ip;
                            // Advances each job to the next numeric value of SyncJobStatus; for
                            // example, a job at status value 2 becomes 3.
                            sj.Status += 1;
                            await s.SaveOrUpdateAsync(sj);
                        }
                        // The returned list holds the updated objects, with the new status and IP.
                        await tx.CommitAsync();
                    }
                    catch (Exception ex)
                    {
                        this.Logger.LogError(ex, "GetUploadCompletedJobsAsync error");
                        await tx.RollbackAsync();
                        throw;
                    }
                }
            }
            return ls;
        }

        public async Task<SyncJobData?> GetJobBySyncDefId(int syncDefId)
        {
            return
                await this.GetObjectAsync<SyncJobData>(
                                            j => j.SyncDefData == new Models.SyncDefinition.SyncDef()
                                            { SyncDefId = syncDefId });
        }

        public async Task<IList<SyncJobProjectionDto>> GetJobsForSyncDefList(List<int> syncDefIds, IMapper mapper)
        {
            var filters = new List<System.Linq.Expressions.Expression<Func<SyncJobData, bool>>>
            {
                j => syncDefIds.Contains(j.SyncDefData.SyncDefId)
            };

            // Results are projected to SyncJobProjectionDto with the caller's mapper rather than
            // the injected one.
            return await this.GetProjectedObjectListAsync<SyncJobData, SyncJobProjectionDto>(mapper, filters);
        }

        public async Task<SyncJobData?> GetJobByEntityId(int entityId)
        {
            // Returns a single job matched on EntityId, or null.
            return await this.GetObjectAsync<SyncJobData>(j => j.EntityId == entityId);
        }

        public async Task<IList<SyncJobData>> GetJobsBySyncDef(int syncDefId)
        {
            var filters = new List<System.Linq.Expressions.Expression<Func<SyncJobData, bool>>>
            {
                x => x.SyncDefData == new Models.SyncDefinition.SyncDef()
                { SyncDefId = syncDefId }
            };
            return await this.GetObjectsListAsync(filters);
        }

        public async Task DeleteJobsAsync(List<int> deleteList)
        {
            // The ids are joined only for the debug log; for example, [4, 7, 9] logs as "4,7,9".
            string ls = string.Join(",", deleteList);
            Logger.LogDebug("DeleteJobsAsync: delete list=" + ls);
            foreach (int jobId in deleteList)
            {
                // Jobs are deleted one at a time in list order, each going through the id check
                // and the scan-result cleanup.
                await this.DeleteJobByIdAsync(jobId);
            }
        }

        public async Task DeleteJobsBySyncDefId(int syncDefId)
        {
            var filters = new List<System.Linq.Expressions.Expression<Func<SyncJobData, bool>>>
            {
                x => x.SyncDefData == new Models.SyncDefinition.SyncDef()
                { SyncDefId = syncDefId }
            };
            // The jobs are loaded first, so each one is deleted through DeleteJobAsync and its
            // scan results are removed too.
            var jobs = await this.GetObjectsListAsync(filters);

            if (jobs == null || jobs.Count == 0)
            {
                Logger.LogDebug($"DeleteJobsBySyncDefId: no jobs for sync def {syncDefId}");
                return;
            }

            foreach (var job in jobs)
            {
                await this.DeleteJobAsync(job);
            }

        }

        public async Task DeleteJobByIdAsync(int jobId)
        {
            // Ids of zero or below are logged and skipped before any lookup.
            if (jobId <= 0)
            {
                this.Logger.LogError($"DeleteJobByIdAsync error. jobId {jobId} is not valid");
                return;
            }

            var job = await this.GetJobByIdAsync(jobId);
            // GetJobByIdAsync returns null for an unknown id, and DeleteJobAsync then returns
            // without doing anything.
            await this.DeleteJobAsync(job);
        }

        public async Task DeleteJobAsync(SyncJobData job)
        {
            if (job == null)
            {
                return;
            }

            if (job.JobId <= 0)
            {
                this.Logger.LogError($"DeleteJobAsync error. jobId {job.JobId} is not valid");
                return;
            }
            // Scan results are removed before the job row, as a separate call outside any shared
            // transaction.
            await _dalScanResult.DeleteScanResultByJobIdAsync(job.JobId);
            await this.DeleteObjectAsync<SyncJobData>(job, true);
            this.Logger.LogInformation($"DeleteJobsAsync: job {job.JobId} was deleted");
        }

        public async Task DeleteOlderJobHistoryAsync()
        {
            // The cutoff is one calendar month before now in UTC; rows updated at or before it are
            // removed.
            var olderDate = DateTime.UtcNow.AddMonths(-1);
            var filters = new List<System.Linq.Expressions.Expression<Func<SyncJobHistory, bool>>>
            {
                x => x.UpdateDate <= olderDate
            };
            var jobs = await this.GetObjectsListAsync(filters);

            if (jobs == null || jobs.Count == 0)
            {
                Logger.LogDebug("DeleteJobHistoriesBySyncDefId: no jobs found");
                return;
            }

            // Rows are deleted one by one; DeleteJobHistoryAsync skips any row whose JobId is zero
            // or below, but the logged count is the number of rows loaded.
            foreach (var job in jobs)
            {
                await this.DeleteJobHistoryAsync(job);
            }
            this.Logger.LogInformation($"DeleteOlderJobHistoryAsync: deleted {jobs.Count} rows from job history");
        }

        public async Task DeleteJobHistoryAsync(SyncJobHistory job)
        {
            if (job == null)
            {
                return;
            }

            if (job.JobId <= 0)
            {
                this.Logger.LogError($"DeleteJobHistoryAsync error. jobId {job.JobId} is not valid");
                return;
            }

            await this.DeleteObjectAsync<SyncJobHistory>(job, true);
        }

        public async Task<IList<SyncJobData>> GetExpiredJobsAsync(int expHours)
        {
            // Example: expHours 24 selects jobs whose JobUpdateDate is at least 24 hours old; that
            // date is refreshed on every save and insert.
            var expDate = DateTime.UtcNow.AddHours(-expHours);
            var filters = new List<System.Linq.Expressions.Expression<Func<SyncJobData, bool>>>
            {
                x => x.JobUpdateDate <= expDate
            };
            return await this.GetObjectsListAsync(filters);
        }

        public async Task<IList<SyncJobProjectionDto>> GetAllJobsForFailedSyncCleanupAsync(IMapper mapper)
        {
            // No filter is passed, so every job is projected to SyncJobProjectionDto.
            return await this.GetProjectedObjectListAsync<SyncJobData, SyncJobProjectionDto>(mapper);
        }

        public async Task<IList<SyncJobData>> GetSyncNowJobsForAgent(int agentId)
        {
            // Two filter expressions are passed, one on Pending status and one on the agent id.
            var filters = new List<System.Linq.Expressions.Expression<Func<SyncJobData, bool>>>
            {
                x => (int)x.Status == (int)SyncJobStatus.Pending,
                x => x.AgentId == agentId
            };
            return await this.GetObjectsListAsync(filters);
        }

        public async Task<IList<SyncJobHistory>> GetLastSyncJobHistoryForSyncs(IList<int> syncIds)
        {
            try
            {
                CheckSessionFactory();
                using (ISession session = ApplicationSession.OpenSession())
                {
                    // This query is not run by itself; it is used inside the expression below as a
                    // correlated subquery.
                    var query = session.Query<SyncJobHistory>();

                    // For each requested sync definition, keeps the history row that is latest by
                    // UpdateDate, with a higher Status breaking ties between rows of the same
                    // date.
                    var result = await session.Query<SyncJobHistory>()
                        .Where(h => syncIds.Contains(h.SyncDefId))
                        .Where(h => h == query
                            .Where(q => q.SyncDefId == h.SyncDefId)
                            .OrderByDescending(q => q.UpdateDate)
                            .ThenByDescending(s => s.Status)
                            .First())
                        .ToListAsync();

                    return result;
                }
            }
            catch (Exception exception)
            {
                Logger.LogError(exception, $"GetLastSyncJobHistoryForSyncs: Failed to retrieve Sync Job History for SyncDefs: {syncIds}");
                throw;
            }
        }

        public async Task<IList<SyncJobHistory>> GetLastSyncJobHistoryForSyncExceptThisJob(int syncId, int jobId)
        {
            try
            {
                CheckSessionFactory();
                using (ISession session = ApplicationSession.OpenSession())
                {
                    var query = session.Query<SyncJobHistory>();

                    // Same latest-row selection as GetLastSyncJobHistoryForSyncs, but rows of the
                    // given job are excluded from the candidates, so it returns the previous run's
                    // latest row.
                    var result = await session.Query<SyncJobHistory>()
                        .Where(h => h.SyncDefId == syncId)
                        .Where(h => h == query
                            .Where(q => q.SyncDefId == h.SyncDefId && q.JobId != jobId)
                            .OrderByDescending(q => q.UpdateDate)
                            .ThenByDescending(s => s.Status)
                            .First())
                        .ToListAsync();

                    return result;
                }
            }
            catch (Exception exception)
            {
                Logger.LogError(exception, $"GetLastSyncJobHistoryForSyncExceptThisJob: Failed to retrieve Sync Job History for SyncDef: {syncId}, JobId = {jobId}");
                throw;
            }
        }
        #region PRIVATES
        private async Task<IEnumerable<SyncJobHistoryRecord>> GetFullSyncHisotory(ISession session)
        {
            // Groups the flat history rows by (JobId, SyncDefId), so each group is one job run of
            // one sync definition.
            return (await GetSyncJobHistoryQuery(session))
                                .GroupBy(x => new
                                {
                                    x.JobId,
                                    x.SyncDefId
                                })
                                .Select(x =>
                                {
                                    // Sorting by status ascending makes the first element the
                                    // lowest status and the last the highest.
                                    var orderedHistory = x.OrderBy(o => o.Status).ToList();

                                    // Example: rows with statuses 0 at 10:00, 1 at 10:05 and 3 at
                                    // 10:20 give Status 3, StartDate 10:00 and EndDate 10:20;
                                    // SyncName comes from the lowest-status row.
                                    return new SyncJobHistoryRecord
                                    {
                                        JobId = x.Key.JobId,
                                        SyncDefId = x.Key.SyncDefId,
                                        Status = orderedHistory.Last().Status,
                                        SyncName = orderedHistory[0].SyncName,
                                        StartDate = orderedHistory[0].UpdateDate,
                                        EndDate = orderedHistory.Last().UpdateDate
                                    };
                                });
        }

        private async Task<IEnumerable<SyncJobHistoryDetailed>> GetSyncJobHistoryQuery(ISession session)
        {
            // The alias only names the query root inside the expressions below.
            SyncJobHistory syncHistoryAlias = null!;

            // Correlated subquery that picks the Name of the SyncDef whose id matches the history
            // row's SyncDefId.
            var subquery = QueryOver.Of<Models.SyncDefinition.SyncDef>()
                                    .Where(x => x.SyncDefId == syncHistoryAlias!.SyncDefId)
                                    .Select(x => x.Name);

            // AliasToBean fills SyncJobHistoryDetailed by the projection aliases, so each alias
            // must match one of its property names.
            var result = await session.QueryOver(() => syncHistoryAlias)
                                        .Select(Projections.ProjectionList()
                                                            .Add(Projections.Property(() => syncHistoryAlias!.JobId), "JobId")
                                                            .Add(Projections.Property(() => syncHistoryAlias!.SyncDefId), "SyncDefId")
                                                            .Add(Projections.Property(() => syncHistoryAlias!.Status), "Status")
                                                            .Add(Projections.Property(() => syncHistoryAlias!.UpdateDate), "UpdateDate")
                                                            .Add(Projections.SubQuery(subquery), "SyncName")
                                        )
                                        .TransformUsing(Transformers.AliasToBean<SyncJobHistoryDetailed>())
                                        .Future<SyncJobHistoryDetailed>()
                                        .GetEnumerableAsync();
            return result;
        }
        #endregion
    }
}
