/*
 * Polls the service for this agent's sync-now requests and schedules LDAP sync jobs for them.
 * Execute gathers the settings root, the agent config file and the JWT, then calls
 * MonitorSyncNowJobs, which runs only while the agent is Enabled and has connection data. The
 * fetch retries once with a renewed token on 401. Each returned job is matched against cached
 * sync-now jobs to update them or add a new one. Unlike SyncDefMonitorJob, nothing here
 * reschedules this job.
 */
using NLog;
using BravaTia.Ldap.Agent.Models;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Models.SyncDefinition;
using Quartz;
using Microsoft.Extensions.Configuration;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using BravaTia.Ldap.Agent.Models.Interface;
using Newtonsoft.Json;

namespace BravaTia.Ldap.Agent.Jobs
{
    [DisallowConcurrentExecution]
    public class SyncNowMonitoringJob : IJob
    {
        private IConfigurationRoot _config;
        private readonly IHttpHelper _httpHelper;
        private string _jwt;
        private Logger _logger;

        public SyncNowMonitoringJob(IHttpHelper httpHelper)
        {
            _httpHelper = httpHelper;
            _logger = AgentHelper.GetDefaultLogger();
        }

        public async Task Execute(IJobExecutionContext context)
        {
            try
            {
                JobDataMap dataMap = context.MergedJobDataMap;

                // Must be an IConfigurationRoot. It is kept in _config because MonitorSyncNowJobs
                // passes it on when adding or updating jobs.
                _config = (IConfigurationRoot)dataMap["config"];

                _logger = Program.Logger;
                var confObj = new AgentConfigApp(_config);

                var lcConfig = SerializeWorker.DeserializeConfigJsonFromFile(confObj.ConfigPath);

                _jwt = SerializeWorker.GetJwt();

                await MonitorSyncNowJobs(lcConfig, confObj, _logger);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Error occured while executing job SyncNowMonitoringJob.");
            }
        }


        public async Task MonitorSyncNowJobs(LdapAgentConfig lcConfig, AgentConfigApp confObj, Logger logger)
        {

            if (lcConfig.Status == AgentStatus.Enabled && AgentHelper.HasConnectionData(lcConfig, _logger))
            {
                var getApiPath = confObj.GetApiSyncNowPath.Replace("{agentId}", lcConfig.AgentId.ToString());

                var syncDefResponseResult = await _httpHelper.GetHttpResponse(lcConfig, getApiPath, _jwt, confObj);

                if (syncDefResponseResult.StatusCode == HttpStatusCode.Unauthorized)
                {
                    // Only the retry uses the renewed token; _jwt is left unchanged.
                    var newJwt = await _httpHelper.ReNewJwt(lcConfig, confObj, _jwt, _logger);

                    syncDefResponseResult = await _httpHelper.GetHttpResponse(lcConfig, getApiPath, newJwt, confObj);
                }

                if (syncDefResponseResult.IsSuccessStatusCode)
                {
                    var contentJson = await syncDefResponseResult.Content.ReadAsStringAsync();

                    // A body flagged HasError ends the run before any job is removed or added.
                    if (AgentHelper.IfHasError(contentJson, $"Ldap Service returned 'HasError' in method MonitorSyncNowJobs while getting SyncNowJobsResponse from server (AgentId={lcConfig.AgentId.ToString()}): ", _logger))
                    {
                        return;
                    }

                    var syncNowJobsResponse = JsonConvert.DeserializeObject<SyncNowJobsResponse>(contentJson);

                    var jobsData = AgentCacheWorker.GetSyncJobData();

                    await JobsSchedulingLogic.RemoveLdapSyncJobsFromSyncNowJobsResponse(syncNowJobsResponse, jobsData, true, _logger);

                    foreach (var job in syncNowJobsResponse.Jobs)
                    {
                        var syncDef = job.SyncDefData;

                        // The definition carries its cycle only as a JSON string, so Cycle is
                        // filled before scheduling. A null or malformed SyncCycleJson throws,
                        // which skips the remaining jobs through Execute's catch.
                        syncDef.Cycle = JsonConvert.DeserializeObject<SyncCycle>(syncDef.SyncCycleJson);

                        // With an EntityId, only sync-now jobs for that definition and entity
                        // match; EntityId 0 matches every sync-now job of the definition. Example:
                        // EntityId 5 matches a cached job with definition 3 and entity 5, not one
                        // with entity 6.
                        var syncJobs = job.EntityId != 0 ?
                            jobsData.Where(s => s.SyncDefId == syncDef.SyncDefId && s.EntityId == job.EntityId && s.IsSyncNowJob) :
                            jobsData.Where(s => s.SyncDefId == syncDef.SyncDefId && s.IsSyncNowJob);

                        if (syncJobs.Any())
                        {
                            await JobsSchedulingLogic.UpdateLdapSyncJobs(syncJobs, syncDef, jobsData, _config, _logger, true);
                        }
                        else
                        {
                            // Only the add path receives the response job itself.
                            await JobsSchedulingLogic.AddLdapSyncJob(syncDef, lcConfig, jobsData, true, _config, _logger, job, true);
                        }

                    }
                }
                else
                {
                    var errorMessage = $"Error from Server while GET SYNC DEFS REQUEST for agent: {syncDefResponseResult.StatusCode.ToString()}; {syncDefResponseResult.ReasonPhrase}";
                    logger.Error(errorMessage);
                }
            }

        }
    }
}
