using System;
using Quartz;

namespace BravaTia.Ldap.Service.Workers
{
    public static class TriggerBuilderExt
    {
        /// <summary>
        /// With withDelay the trigger first fires two minutes from local now; otherwise at once.
        /// Identity is per job type and customer group.
        /// </summary>
        public static ITrigger BuildForDss<T>(this TriggerBuilder builder, string customer, Action<SimpleScheduleBuilder> scheduleBuilder, bool withDelay = false)
        {
            if (withDelay)
            {
                DateTime dateTimeWithDelay = DateTime.Now.AddMinutes(2);
                return builder.WithIdentity(JobKeys.GetTriggerName<T>(), JobKeys.GetGroupName(customer))
                    .StartAt(dateTimeWithDelay)
                    .WithSimpleSchedule(scheduleBuilder)
                    .Build();
            }
            else
            {
                return builder.WithIdentity(JobKeys.GetTriggerName<T>(), JobKeys.GetGroupName(customer))
                    .StartNow()
                    .WithSimpleSchedule(scheduleBuilder)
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
