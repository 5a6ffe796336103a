/*
 * Keeps the agent's local config file in step with the server and reacts to status changes by
 * pausing, deleting or scheduling Quartz job groups. Execute loads the config file and a token,
 * then MonitorConfigStatus fetches the agent record. On a good response, UpdateConfigStatus runs
 * the status handlers, copies the server fields onto the config object, adjusts NLog levels and
 * saves the file. Next, when no earlier clear is cached or the cached one is 24 or more hours old,
 * the shared Program.CurrentJobsList is emptied and queued sync jobs are started. Last, the
 * monitoring job is rescheduled. The _jwt field carries the token from Execute into the HTTP
 * calls, so MonitorConfigStatus depends on Execute having set it first.
 */
using BravaTia.Ldap.Agent.Models;
using BravaTia.Ldap.Agent.Models.Interface;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Response;
using Quartz;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Agent.Jobs
{
    /// <summary>
    /// Quartz will not run two instances of this job detail at the same time, so this job's reads
    /// and writes of the config file and the jobs list don't overlap with each other.
    /// </summary>
    [DisallowConcurrentExecution]
    public class AgentConfigMonitorJob : IJob
    {
        private readonly IHttpHelper _httpHelper;
        /// <summary>
        /// Starts as the default logger from the constructor and is replaced by Program.Logger at
        /// the start of each Execute; the helper methods log through this field, while
        /// MonitorConfigStatus also takes a logger argument.
        /// </summary>
        private NLog.Logger _logger;
        /// <summary>
        /// Set in Execute. A token renewed after a 401 is used only for that one retry and is not
        /// stored back here.
        /// </summary>
        private string _jwt;

        public AgentConfigMonitorJob(IHttpHelper httpHelper)
        {
            _httpHelper = httpHelper;
            _logger = AgentHelper.GetDefaultLogger();
        }

        public async Task Execute(IJobExecutionContext context)
        {
            try
            {
                JobDataMap dataMap = context.MergedJobDataMap;
                // The merged data map must hold an IConfigurationRoot under "config"; any other
                // type makes the cast throw, and the catch below only logs it.
                var config = (Microsoft.Extensions.Configuration.IConfigurationRoot)dataMap["config"];

                _logger = Program.Logger;

                var agentConfigApp = new AgentConfigApp(config);

                var lcConfig = SerializeWorker.DeserializeConfigJsonFromFile(agentConfigApp.ConfigPath);

                _jwt = SerializeWorker.GetJwt();

                // Status sync comes first because UpdateConfigStatus changes lcConfig in place,
                // and the clear-and-start step and the reschedule then receive that same updated
                // object.
                await MonitorConfigStatus(lcConfig, agentConfigApp, _logger, context);

                await ClearJobsCacheAndStartFromQueue(lcConfig);

                var sched = await JobsSchedulingLogic.GetScheduler("ScheduleConfigMonitoring");
                // Rescheduling comes last, so an exception from MonitorConfigStatus skips it; the
                // catch below only logs.
                await JobsSchedulingLogic.RescheduleMonitoringJob(sched, context, lcConfig, "GroupConf", "MonitorConfigJob", _logger);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Error occured while executing job AgentConfigMonitorJob.");
            }
        }

        public async Task ClearJobsCacheAndStartFromQueue(LdapAgentConfig lcConfig)
        {
            try
            {
                // A missing entry casts to null. A cached value of another type throws
                // InvalidCastException, which the catch at the end of this method logs.
                var lastDate = (DateTime?)CacheHelper.GetObjectFromCache(CacheHelper.DsaLastDateJobsClear);

                if(lastDate == null)
                {
                    _logger.Info("Value " + CacheHelper.DsaLastDateJobsClear + " from Cache has wrong format or is empty. ClearJobsCacheAndStartFromQueue will continue anyway");
                }

                // Both times are local DateTime.Now. Example: last clear at 08:00 yesterday and
                // now 09:00 gives 25 hours, so the clear runs; at 07:00 it gives 23 hours, so it
                // is skipped.
                if (lastDate == null || (DateTime.Now - lastDate.Value).TotalHours >= 24)
                {
                    _logger.Info("Start: Clearing CurrentJobsList and starting first job from LdapSyncJobsQueue");

                    _logger.Info($"Count of jobs to clear: {Program.CurrentJobsList.Count}. List of jobs: {String.Join(";", Program.CurrentJobsList.Select(x => x.ToString()).ToArray())}");

                    Program.CurrentJobsList.Clear();

                    var sched = await JobsSchedulingLogic.GetScheduler("SchedulerLdapSyncJobs");
                    await SyncJobScheduling.StartJobsFromQueueIfNeed(lcConfig, sched, _logger);

                    // The timestamp is saved only after the start step returns. If that step
                    // throws, no date is stored and the next run tries again.
                    CacheHelper.SaveObjectToCache(CacheHelper.DsaLastDateJobsClear, DateTime.Now);

                    _logger.Info("Finish: Clearing CurrentJobsList and starting first job from LdapSyncJobsQueue");
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Error occured while trying to clear Current job list from cache and start job from queue");
            }
        }

        /// <summary>
        /// Returns true when the agent is not Disabled and has connection data, whatever the HTTP
        /// status, because a non-success response is only logged. Returns false when the agent is
        /// skipped, or early when the service reports an error in the body. A 401 triggers one
        /// token renewal and one retry.
        /// </summary>
        public async Task<bool> MonitorConfigStatus(LdapAgentConfig lcConfig, AgentConfigApp confObj, NLog.Logger logger, IJobExecutionContext context)
        {
            bool ret = false;

            if (lcConfig.Status != AgentStatus.Disabled && AgentHelper.HasConnectionData(lcConfig, logger))
            {
                var httpResponseMessage = await _httpHelper.GetHttpConfigResponse(lcConfig, confObj.GetApiConfigPath, _jwt, confObj);

                if (httpResponseMessage.StatusCode == HttpStatusCode.Unauthorized)
                {
                    // The renewed token is passed only to the retry below; _jwt keeps the old
                    // value.
                    var newJwt = await _httpHelper.ReNewJwt(lcConfig, confObj, _jwt, logger);

                    httpResponseMessage = await _httpHelper.GetHttpConfigResponse(lcConfig, confObj.GetApiConfigPath, newJwt, confObj);
                }

                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    var responseString = await httpResponseMessage.Content.ReadAsStringAsync();

                    // A true result returns at once, so the config file is not rewritten and the
                    // closing info log is skipped.
                    if (AgentHelper.IfHasError(responseString, "Ldap Service returned 'HasError' in method MonitorConfigStatus while getting Agent status from server (AgentId=" + lcConfig.AgentId.ToString() + "): ", _logger))
                    {
                        return false;
                    }

                    await UpdateConfigStatus(responseString, confObj.ConfigPath, lcConfig, confObj.LogLevel);
                }
                else
                {
                    string logMessage =
                        "Error from Server while GET CONFIG REQUEST for agent config: " +
                        httpResponseMessage.StatusCode + "; " +
                        httpResponseMessage.ReasonPhrase;

                    logger.Error(logMessage);
                }
                ret = true;
            }
            else
            {
                ret = false;
            }

            logger.Info($"MonitorConfigStatus exited for AgentId {lcConfig.AgentId}");

            return ret;
        }

        /// <summary>
        /// Every NLog rule gets logLevelName as its lowest level and Fatal as its highest, and the
        /// existing loggers are then reconfigured so the change takes effect at once. An empty name
        /// falls back to defaultLogLevel.
        /// </summary>
        private void ChangeLogLevel(string logLevelName, string defaultLogLevel)
        {
            if (logLevelName.IsNullOrEmpty())
            {
                logLevelName = defaultLogLevel;
            }

            var rule = NLog.LogLevel.FromString(logLevelName);

            foreach (var item in NLog.LogManager.Configuration.LoggingRules)
            {
                item.SetLoggingLevels(rule, NLog.LogLevel.Fatal);
            }

            NLog.LogManager.ReconfigExistingLoggers();
        }



        /// <summary>
        /// Status handlers run while lcConfig.Status still holds the old local status, then the
        /// server fields overwrite it and the file is saved. With a null Agent only the save
        /// happens. Example: local OnApproval and server Installed runs ProcessOnApprovedStatus,
        /// sets Status to Installed, saves, and then backs up the file.
        /// </summary>
        public async Task UpdateConfigStatus(string response, string configPath, LdapAgentConfig lcConfig, string defaultLogLevel)
        {
            var updateConfigResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<AgentConfigResponse>(response);

            var agentInfo = updateConfigResponse.Agent;
            // Captured before the overwrite below so the backup check after saving can still see
            // the old status.
            var prevAgentStatus = lcConfig.Status;

            if (agentInfo != null)
            {
                // The Disabled and Suspended handlers run on every poll that reports those
                // statuses, not only when the status changes.
                if (agentInfo.Status == AgentStatus.Disabled)
                {
                    await ProcessDisabledStatus(lcConfig);
                }

                if (agentInfo.Status == AgentStatus.Suspended)
                {
                    await ProcessSuspendedStatus(lcConfig);
                }

                // Must be tested before Status is overwritten a few lines down, or the
                // OnApproval-to-Installed case could never be detected.
                if (lcConfig.Status == AgentStatus.OnApproval)
                {
                    if (agentInfo.Status == AgentStatus.Installed)
                    {
                        await ProcessOnApprovedStatus(lcConfig);
                    }
                }

                lcConfig.Status = agentInfo.Status;
                lcConfig.AgentDescription = agentInfo.AgentDescription;
                lcConfig.AgentName = agentInfo.AgentName;
                lcConfig.AgentUpdateDate = agentInfo.AgentUpdateDate;
                lcConfig.AllowParallel = agentInfo.AllowParallel;
                lcConfig.RequestIntervalSec = agentInfo.RequestIntervalSec;

                // Host and port are replaced only together; an empty host or a zero port keeps
                // both current values.
                if (!agentInfo.LdapServiceHost.IsNullOrEmpty() && agentInfo.LdapServicePort != 0)
                {
                    lcConfig.LdapServiceHost = agentInfo.LdapServiceHost;
                    lcConfig.LdapServicePort = agentInfo.LdapServicePort;
                }

                // Set to null every time server data is applied, so it is saved as null.
                lcConfig.Kesterel = null;

                lcConfig.LogLevel = agentInfo.LogLevel;

                ChangeLogLevel(agentInfo.LogLevel, defaultLogLevel);
            }


            SerializeWorker.SaveConfigJsonToFile(lcConfig, configPath);

            // The backup runs only on the OnApproval-to-Installed change, and only after the new
            // file has been written.
            if(prevAgentStatus == AgentStatus.OnApproval)
            {
                if (lcConfig.Status == AgentStatus.Installed)
                {
                    SerializeWorker.BackupConfigFile();
                }
            }

            _logger.Info($"UpdateConfigStatus exited for AgentId {lcConfig.AgentId}");

        }

        /// <summary>
        /// Pauses and deletes the sync-job, register, LDAP-check and sync-now groups. The
        /// config-monitoring and sync-definition groups are only paused.
        /// </summary>
        private async Task ProcessDisabledStatus(LdapAgentConfig agentConfig)
        {
            await WorkWithJobs(agentConfig, "GroupSyncDefJobs", true, true, false, false);
            await WorkWithJobs(agentConfig, "GroupConf", true, false, false, false);
            await WorkWithJobs(agentConfig, "GroupSyncDefs", true, false, false, false);
            await WorkWithJobs(agentConfig, "GroupRegister", true, true, false, false);
            await WorkWithJobs(agentConfig, "GroupLdapCheck", true, true, false, false);
            await WorkWithJobs(agentConfig, "GroupSyncNowMonitoring", true, true, false, false);

            _logger.Info("ProcessDisabledStatus exited for jobs GroupSyncDefJobs, GroupConf, GroupSyncDefs, GroupRegister, GroupLdapCheck, GroupSyncNowMonitoring");
        }

        /// <summary>
        /// Only the sync-job group is paused and deleted; every other group keeps running.
        /// </summary>
        private async Task ProcessSuspendedStatus(LdapAgentConfig agentConfig)
        {
            await WorkWithJobs(agentConfig, "GroupSyncDefJobs", true, true, false, false);

            _logger.Info("ProcessSuspendedStatus exited for job GroupSyncDefJobs");
        }

        /// <summary>
        /// Schedules new jobs for three groups without pausing or deleting first. The
        /// config-monitoring group is not touched here.
        /// </summary>
        private async Task ProcessOnApprovedStatus(LdapAgentConfig agentConfig)
        {
            await WorkWithJobs(agentConfig, "GroupSyncDefs", false, false, false, true);
            await WorkWithJobs(agentConfig, "GroupLdapCheck", false, false, false, true);
            await WorkWithJobs(agentConfig, "GroupSyncNowMonitoring", false, false, false, true);

            _logger.Info("ProcessOnApprovedStatus exited for job GroupSyncDefs");
            _logger.Info("ProcessOnApprovedStatus exited for job GroupLdapCheck");
            _logger.Info("ProcessOnApprovedStatus exited for job GroupSyncNowMonitoring");
        }

        /// <summary>
        /// Maps the group name to a scheduler name, then applies the flags in the order pause,
        /// delete, resume, start. A group name not listed leaves the scheduler name empty.
        /// </summary>
        public async Task WorkWithJobs(LdapAgentConfig agentConfig, string jobGroupName, bool needStop, bool needDelete, bool needResume, bool needStart)
        {
            string scheduler = "";
            if(jobGroupName == "GroupSyncDefJobs")
            {
                scheduler = "SchedulerLdapSyncJobs";
            }
            if (jobGroupName == "GroupConf")
            {
                scheduler = "ScheduleConfigMonitoring";
            }
            if (jobGroupName == "GroupSyncDefs")
            {
                scheduler = "SchedulerSyncDefMonitoring";
            }
            if(jobGroupName == "GroupRegister")
            {
                scheduler = "SchedulerRegisterJob";
            }
            if (jobGroupName == "GroupLdapCheck")
            {
                scheduler = "SchedulerLdapCheckJob";
            }
            if (jobGroupName == "GroupSyncNowMonitoring")
            {
                scheduler = "SchedulerSyncNowMonitoringJob";
            }

            var sched = await JobsSchedulingLogic.GetScheduler(scheduler);

            // GroupContains matches every group whose name contains this text, not only an exact
            // match.
            var groupMatcher = Quartz.Impl.Matchers.GroupMatcher<JobKey>.GroupContains(jobGroupName);

            // The key lookup starts here, and its result is read only when deleting.
            var jobKeys = sched.GetJobKeys(groupMatcher);

            if (needStop)
            {
                await sched.PauseJobs(groupMatcher);
            }

            if (needDelete)
            {
                await sched.DeleteJobs(jobKeys.Result);
            }

            if (needResume)
            {
                await sched.ResumeJobs(groupMatcher);
            }

            // Start is handled only for GroupConf, GroupSyncDefs, GroupLdapCheck and
            // GroupSyncNowMonitoring. For any other group, needStart does nothing.
            if (needStart)
            {
                var config = Utils.GetConfigRoot();
                if (jobGroupName == "GroupConf")
                {                    
                    await Program.ScheduleConfigMonitoring(config, agentConfig);
                }

                if (jobGroupName == "GroupSyncDefs")
                {
                    await Program.ScheduleSyncDefMonitoring(config, agentConfig);
                }

                if (jobGroupName == "GroupLdapCheck")
                {
                    await Program.ScheduleLdapCheckJob(config, agentConfig);
                }

                if (jobGroupName == "GroupSyncNowMonitoring")
                {
                    await Program.ScheduleSyncNowMonitoringJob(config, agentConfig);
                }
            }

            _logger.Info("WorkWithJobs exited for group of jobs " + jobGroupName);
        }
    }
}
