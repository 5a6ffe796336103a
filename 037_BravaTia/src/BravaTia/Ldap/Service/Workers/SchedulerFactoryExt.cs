/*
 * Builds a Quartz scheduler whose jobs are created from a private dependency-injection container.
 * The container registers the job type T as scoped, the AutoMapper profiles found alongside
 * SyncJobMapping, and the services DiBinder binds for the given config path.
 */
using Microsoft.Extensions.DependencyInjection;
using BravaTia.Ldap.Models.DTOs.Mappings;
using BravaTia.Ldap.Service.Infrastructure;
using BravaTia.Ldap.Service.Jobs;
using Quartz;
using Quartz.Impl;

namespace BravaTia.Ldap.Service.Workers
{
    public static class SchedulerFactoryExt
    {
        public static async Task<IScheduler> GetForJob<T>(this StdSchedulerFactory schedulerFactory, LdapServiceConfigPath configPath) 
            where T : class
        {
            var serviceCollection = new ServiceCollection();
            serviceCollection.AddScoped<T>();

            serviceCollection.AddAutoMapper(typeof(SyncJobMapping));
            DiBinder.Bind(serviceCollection, configPath);

            var provider = serviceCollection.BuildServiceProvider();
            var jobFactory = new QuartzJobFactory(provider);

            var scheduler = await schedulerFactory.GetScheduler();
            // Quartz builds each job through this factory, so job classes can take constructor
            // dependencies from the provider built above.
            scheduler.JobFactory = jobFactory;

            return scheduler;
        }
        
    }
}
