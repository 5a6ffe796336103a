using Quartz;

namespace BravaTia.Ldap.Service.Workers
{
    //job keys for Quartz scheduler - in cloud each job has different group name
    public static class JobKeys
    {
        //prefix for job group name - in cloud it's "customer_customerName"
        public static string CloudGroupPrefix = "customer";

        //group name used on-premise
        public static string DefaultGroupName = "group1";

        /// <summary>
        /// An empty or null name gives the shared on-premise group; otherwise "acme" gives
        /// "customer_acme", keeping each cloud customer's jobs apart.
        /// </summary>
        public static string GetGroupName(string customerName)
        {
            if (!string.IsNullOrEmpty(customerName))
            {
                return CloudGroupPrefix + "_" + customerName;
            }

            return DefaultGroupName;
        }

        /// <summary>
        /// The job and trigger names depend only on the type, so within one group each job type can
        /// exist once.
        /// </summary>
        public static string GetJobName<T>()
        {
            return typeof(T).Name;
        }

        public static string GetTriggerName<T>()
        {
            return typeof(T).Name + "Trigger";
        }
    }

    public static class JobBuilderExt
    {
        /// <summary>
        /// Jobs of the same type for different customers differ only by group, which keeps their
        /// identities unique.
        /// </summary>
        public static IJobDetail BuildForDss(this JobBuilder jobBuilder, string customer = "")
        {
            // Named after the job type, as GetJobName<T> names it.
            var jobDetail = jobBuilder
                    .WithIdentity(jobBuilder.Build().JobType.Name, JobKeys.GetGroupName(customer))
                    .Build();

            return jobDetail;
        }
    }
}
