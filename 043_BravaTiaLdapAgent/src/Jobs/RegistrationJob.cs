/*
 * Quartz job that keeps trying to register the agent while its on-disk config has Status New, and
 * removes its own job group once that status has changed. RegistrationJobFactory creates it, so
 * the IHttpHelper comes from dependency injection; the settings root arrives in the job data under
 * "config".
 */
using NLog;
using Quartz;
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Agent.Models;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Agent.Models.Interface;

namespace BravaTia.Ldap.Agent.Jobs
{
    /// <summary>
    /// Keeps a slow registration from overlapping the next trigger of the same job.
    /// </summary>
    [DisallowConcurrentExecution]
    public class RegistrationJob : IJob
    {
        private readonly IHttpHelper _httpHelper;
        private static LdapAgentConfigFactory _configFactory;
        private string _jwt;
        private Logger _logger;

        public RegistrationJob(IHttpHelper httpHelper)
        {
            _httpHelper = httpHelper;
            _logger = AgentHelper.GetDefaultLogger();
        }
        /// <summary>
        /// The "config" entry must be an IConfigurationRoot. A bad cast or file error lands in the
        /// catch and is only logged, so the next trigger simply tries again.
        /// </summary>
        public async Task Execute(IJobExecutionContext context)
        {
            try
            {
                JobDataMap dataMap = context.MergedJobDataMap;

                var config = (IConfigurationRoot)dataMap["config"];
                _logger = Program.Logger;
                var confObj = new AgentConfigApp(config);

                var lcConfig = SerializeWorker.DeserializeConfigJsonFromFile(confObj.ConfigPath);

                _jwt = SerializeWorker.GetJwt();

                await DoRegisterJobWork(lcConfig, confObj, _logger, context);

            }
            catch (Exception e)
            {
                _logger.Error(e, "Error occured while executing job RegistrationJob.");
            }
        }

        /// <summary>
        /// Returns true when this call's request got "OK", or when the file, re-read afterwards, is
        /// no longer New. Only the second case removes the registration group, which stops further
        /// runs.
        /// </summary>
        public async Task<bool> DoRegisterJobWork(LdapAgentConfig lcConfig, AgentConfigApp confObj, Logger logger, IJobExecutionContext context)
        {
            bool registered = false;

            if (lcConfig.Status == AgentStatus.New && AgentHelper.HasConnectionData(lcConfig, _logger))
            {
                _configFactory = new LdapAgentConfigFactory(null);
                _configFactory.ReloadConfig();

                string resultSending;

                resultSending = await AgentHelper.SendRegistrationReq(confObj, _httpHelper, _configFactory.Config, _jwt, _logger);

                if (resultSending != "OK")
                {
                    logger.Error(resultSending);
                    registered = false;
                }
                else
                {
                    registered = true;
                }
            }

            // Re-read so the check sees the status now on disk, not the copy read before the
            // request.
            lcConfig = SerializeWorker.DeserializeConfigJsonFromFile(confObj.ConfigPath);

            if ( lcConfig.Status != AgentStatus.New)
            {
                registered = true;
                await JobsSchedulingLogic.RemoveFullGroupOfJobs(JobsConstants.SchedulerRegisterJob, JobsConstants.JobRegisterGroup, false, _logger);
            }


            return registered;
        }
    }

}
