/*
 * Queues sync-now jobs with status NewJobCreated, either for a whole sync definition or for a
 * single entity, and lists the queued jobs for an agent. Each method catches its exceptions and
 * returns them on a response object. The agent ID and sync definition of each queued job come from
 * the sync definition the data layer returns.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Interface.Dal;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.Response;

namespace BravaTia.Ldap.Service.Workers
{
    public class SyncNowWorker : BaseWorker, ISyncNowWorker
    {
        private readonly IDalSyncJob _dalSyncJob;
        private readonly IDalEntity _dalEntity;
        private readonly IDalSyncDef _dalSyncDef;

        public SyncNowWorker(ILogger<SyncNowWorker> logger, ILdapServiceAppConfig appConfig, IDalSyncJob dalSyncJob, IDalEntity dalEntity, IDalSyncDef dalSyncDef) 
            : base(logger, appConfig)
        {
            _dalSyncJob = dalSyncJob;
            _dalEntity = dalEntity;
            _dalSyncDef = dalSyncDef;
        }

        public async Task<ErrorResponse> SyncNowForSyncDef(int syncDefId)
        {
            Logger.LogInformation($"Set Sync Now for syncDefId={syncDefId}");

            var response = new ErrorResponse();
            try
            {
                // If no sync definition or agent comes back, the property access below throws, and
                // the catch turns that into an error response.
                var syncDef = await _dalSyncDef.GetSyncDefById(syncDefId);
                // Unlike SyncNowForEntity, no EntityId or EntityLdapUniqueId is set, and the job
                // ID returned by the insert is not used.
                var syncJob = new SyncJobData
                {
                    AgentId = syncDef.Agent.AgentId,
                    Status = SyncJobStatus.NewJobCreated,
                    SyncDefData = syncDef
                };

                await _dalSyncJob.AddNewJobAsync(syncJob);
            }
            catch (Exception ex)
            {
                CreateErrorResponse(response, ex, $"SyncNowForSyncDef error. syncDefId={syncDefId}", "Error to run sync now");
            }

            return response;
        }

        public async Task<ErrorResponse> SyncNowForEntity(int entityId)
        {
            Logger.LogInformation($"Set Sync Now for Entity={entityId}");

            var response = new ErrorResponse();
            try
            {
                var syncJob = new SyncJobData();
                var syncEntity = await _dalEntity.GetLdapSyncEntityByEntityId(entityId);
                // The entity's sync-entity link supplies the sync definition when one is found.
                // Otherwise the definition is looked up by the entity's LastSyncId. Both branches
                // fill the same five fields.
                if (syncEntity != null)
                {
                    syncJob.AgentId = syncEntity.LdapSyncDef.Agent.AgentId;
                    syncJob.Status = SyncJobStatus.NewJobCreated;
                    syncJob.SyncDefData = syncEntity.LdapSyncDef;
                    syncJob.EntityId = entityId;
                    syncJob.EntityLdapUniqueId = syncEntity.Entity.LdapUniqueId;
                }
                else
                {
                    var entity = await _dalEntity.GetEntityById(entityId);
                    var syncDef = await _dalSyncDef.GetSyncDefById(entity.LastSyncId);
                    syncJob.AgentId = syncDef.Agent.AgentId;
                    syncJob.Status = SyncJobStatus.NewJobCreated;
                    syncJob.SyncDefData = syncDef;
                    syncJob.EntityId = entityId;
                    syncJob.EntityLdapUniqueId = entity.LdapUniqueId;
                }

                await _dalSyncJob.AddNewJobAsync(syncJob);
            }
            catch (Exception ex)
            {
                CreateErrorResponse(response, ex, $"SyncNowForEntity error. entityId={entityId}", "Error to run sync now");
            }

            return response;
        }

        public async Task<SyncNowJobsResponse> GetSyncNowJobsForAgent(int agentId)
        {
            Logger.LogDebug($"GetSyncNowJobsForAgent: agentId={agentId}");

            var response = new SyncNowJobsResponse();
            try
            {
                var jobs = await _dalSyncJob.GetSyncNowJobsForAgent(agentId);
                foreach (var syncJob in jobs)
                {
                    // Jobs whose sync definition has an empty or null attribute list are passed to
                    // SetAttributesList before the list is returned.
                    if(string.IsNullOrEmpty(syncJob.SyncDefData.AttributesToSync))
                    {
                        await _dalSyncDef.SetAttributesList(syncJob.SyncDefData);
                    }
                }
                response.Jobs = jobs;
            }
            catch (Exception ex)
            {
                // On any error, Jobs stays unset and the response carries the error instead.
                WriteErrorResponse(response, ex, $"GetSyncNowJobsForAgent error agent ID={agentId}");
            }

            return response;
        }
    }
}
