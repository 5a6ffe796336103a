/*
 * Pulls this agent's sync definitions from the service and reconciles the locally scheduled LDAP
 * sync jobs with them. Execute loads the settings root from the job data, the agent config file
 * and the JWT, then runs MonitorSyncDefinitions and reschedules this monitoring job.
 * MonitorSyncDefinitions acts only when the agent is Enabled and has connection data. It fetches
 * the list, retrying once with a renewed token on 401, and for each definition updates the regular
 * jobs already cached for it or adds a new one.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using NLog;
using Quartz;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Agent.Models;
using BravaTia.Ldap.Models.Class;
using Newtonsoft.Json;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.SyncDefinition;
using BravaTia.Ldap.Agent.Models.Interface;
using Microsoft.Extensions.Configuration;

namespace BravaTia.Ldap.Agent.Jobs
{
    [DisallowConcurrentExecution]
    public class SyncDefMonitorJob : IJob
    {
        /// <summary>
        /// Set on each Execute and read by MonitorSyncDefinitions when adding or updating jobs, so
        /// that method relies on Execute having run first.
        /// </summary>
        private IConfigurationRoot _config;
        private readonly IHttpHelper _httpHelper;
        private Logger _logger;
        private string _jwt;

        public SyncDefMonitorJob(IHttpHelper httpHelper)
        {
            _httpHelper = httpHelper;
            _logger = AgentHelper.GetDefaultLogger();
        }

        public async Task Execute(IJobExecutionContext context)
        {
            try
            {
                var scheduler = await JobsSchedulingLogic.GetScheduler(JobsConstants.SchedulerSyncDefMonitoring);

                JobDataMap dataMap = context.MergedJobDataMap;

                _config = (IConfigurationRoot)dataMap["config"];
                var confObj = new AgentConfigApp(_config);

                _logger = Program.Logger;

                var lcConfig = SerializeWorker.DeserializeConfigJsonFromFile(confObj.ConfigPath);


                _jwt = SerializeWorker.GetJwt();

                await MonitorSyncDefinitions(lcConfig, confObj, _logger, scheduler);

                // Runs after monitoring whatever it returned. It is skipped when anything above
                // throws, because the catch only logs.
                await JobsSchedulingLogic.RescheduleMonitoringJob(scheduler, context, lcConfig,
                                                                JobsConstants.JobSyncDefGroup,
                                                                JobsConstants.JobSyncDefName,
                                                                _logger);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Error occured while executing job SyncDefMonitorJob.");
            }
        }



        /// <summary>
        /// Returns true whenever the Enabled and connection-data checks pass, even when the server
        /// answers with an error status. Returns false when those checks fail or the body reports
        /// HasError.
        /// </summary>
        public async Task<bool> MonitorSyncDefinitions(LdapAgentConfig lcConfig, AgentConfigApp confObj, Logger logger, IScheduler scheduler)
        {
            bool isMonitoring = false;
            if (lcConfig.Status == AgentStatus.Enabled && AgentHelper.HasConnectionData(lcConfig, _logger))
            {
                isMonitoring = true;

                // The path is a template: with AgentId 7, "{agentId}" becomes "7".
                var getApiSyncDefPath = confObj.GetApiSyncDefPath.Replace("{agentId}", lcConfig.AgentId.ToString());

                var syncDefResponseResult = await _httpHelper.GetHttpResponse(lcConfig, getApiSyncDefPath, _jwt, confObj);

                if (syncDefResponseResult.StatusCode == HttpStatusCode.Unauthorized)
                {
                    // Only this single retry uses the renewed token, and _jwt keeps the old value.
                    // A second 401 falls into the error branch below.
                    var newJwt = await _httpHelper.ReNewJwt(lcConfig, confObj, _jwt, _logger);

                    syncDefResponseResult = await _httpHelper.GetHttpResponse(lcConfig, getApiSyncDefPath, newJwt, confObj);
                }

                if (syncDefResponseResult.IsSuccessStatusCode)
                {
                    var contentJson = await syncDefResponseResult.Content.ReadAsStringAsync();

                    if (AgentHelper.IfHasError(contentJson, $"Ldap Service returned 'HasError' in method MonitorSyncDefinitions while getting Sync Definitions from server (AgentId={lcConfig.AgentId.ToString()}): ", _logger))
                    {
                        return false;
                    }

                    var syncDefResponse = JsonConvert.DeserializeObject<SyncDefListResponse>(contentJson);

                    var jobsData = AgentCacheWorker.GetSyncJobData();

                    // Removal runs before the loop, against the same cached job list the loop then
                    // matches on.
                    await JobsSchedulingLogic.RemoveLdapSyncJobsFromSyncDefResponse( syncDefResponse,  jobsData,  true, _logger);

                    foreach (var syncDef in syncDefResponse.Items)
                    {
                        // A deferred query, evaluated again each time it is enumerated, including
                        // inside UpdateLdapSyncJobs, so it reflects jobsData at that moment.
                        var syncJobs = jobsData.Where(s => s.SyncDefId == syncDef.SyncDefId && !s.IsSyncNowJob && s.EntityId == 0); // only regular job w/o EntityId

                        if (syncJobs.Any())
                        {
                            await JobsSchedulingLogic.UpdateLdapSyncJobs(syncJobs, syncDef, jobsData, _config, _logger, false);
                        }
                        else
                        {
                            await JobsSchedulingLogic.AddLdapSyncJob(syncDef, lcConfig, jobsData, true, _config, _logger, null, false);
                        }
                    }
                }
                else
                {
                    var errorMessage = $"Error from Server while GET SYNC DEFS REQUEST for agent: {syncDefResponseResult.StatusCode.ToString()}; {syncDefResponseResult.ReasonPhrase}";
                    logger.Error(errorMessage);
                }
            }

            return isMonitoring;
        }
    }
}
