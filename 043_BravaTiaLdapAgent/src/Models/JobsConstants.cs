/*
 * Shared names and numbers for scheduling. Each job name pairs with a group name to identify a
 * Quartz job, and the Scheduler values name the schedulers that JobsSchedulingLogic looks up.
 */
namespace BravaTia.Ldap.Agent.Models
{
    public static class JobsConstants
    {
        public const string JobNamePrefix = "job";

        public const string JobLdapSyncDefGroup = "GroupSyncDefJobs";

        public const string JobSyncDefName = "MonitorSyncDefsJob";
        public const string JobSyncDefGroup = "GroupSyncDefs";

        public const string JobConfigName = "MonitorConfigJob";
        public const string JobConfigGroup = "GroupConf";

        public const string JobRegisterName = "RegisterJob";
        public const string JobRegisterGroup = "GroupRegister";

        public const string JobLdapCheckName = "LdapCheckJob";
        public const string JobLdapCheckGroup = "GroupLdapCheck";

        public const string JobSyncNowMonitoringName = "SyncNowMonitoringJob";
        public const string JobSyncNowMonitoringGroup = "GroupSyncNowMonitoring";


        public const string JobsFilePath = "AgentJobs.json";
        /// <summary>
        /// Matches the literal "OK" that callers compare registration replies against, so both must
        /// stay equal.
        /// </summary>
        public const string ResultOk = "OK";
        public const int ReSendDelay = 3000;


        /// <summary>
        /// Registration code pairs SchedulerRegisterJob with JobRegisterGroup, and
        /// SyncDefMonitorJob looks up SchedulerSyncDefMonitoring.
        /// </summary>
        public const string SchedulerConfigMonitoring = "ScheduleConfigMonitoring";
        public const string SchedulerSyncDefMonitoring = "SchedulerSyncDefMonitoring";
        public const string SchedulerLdapSyncJobs = "SchedulerLdapSyncJobs";
        public const string SchedulerRegisterJob = "SchedulerRegisterJob";
        public const string SchedulerLdapCheckJob = "SchedulerLdapCheckJob";
        public const string SchedulerSyncNowMonitoringJob = "SchedulerSyncNowMonitoringJob";


        public const int RegisterJobIntervalSec = 30;
        public const int CountUploadThreadsDefault = 5;

        public const string FullSyncsLogLastTime = "FullSyncsLogLastTime";
    }
}
