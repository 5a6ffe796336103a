using System;
using Quartz;

namespace BravaTia.Ldap.Service.Workers
{
    public static class TriggerBuilderExt
    {
        /// <summary>
        /// With isSaasMode (which the scheduler passes as !SaasMode, so on premise) the trigger first
        /// fires two minutes from local now; otherwise at once. Identity is per job type and
        /// customer group.
        /// </summary>
        public static ITrigger BuildForDss<T>(this TriggerBuilder builder, string customerName, Action<SimpleScheduleBuilder> scheduleAction, bool isSaasMode = false)
        {
            if (isSaasMode)
            {
                DateTime dateTimeWithDelay = DateTime.Now.AddMinutes(2);
                return builder.WithIdentity(JobKeys.GetTriggerName<T>(), JobKeys.GetGroupName(customerName))
                    .StartAt(dateTimeWithDelay)
                    .WithSimpleSchedule(scheduleAction)
                    .Build();
            }
            else
            {
                return builder.WithIdentity(JobKeys.GetTriggerName<T>(), JobKeys.GetGroupName(customerName))
                    .StartNow()
                    .WithSimpleSchedule(scheduleAction)
                    .Build();
            }
        }

        /// <summary>
        /// The callback receives the builder with identity already set and must add the schedule;
        /// the same builder is then built.
        /// </summary>
        public static ITrigger BuildForDss<T>(this TriggerBuilder builder, string customer, Action<TriggerBuilder> scheduleBuilder)
        {
            scheduleBuilder(builder.WithIdentity(JobKeys.GetTriggerName<T>(), JobKeys.GetGroupName(customer)));
            return builder.Build();
        }
    }
}
