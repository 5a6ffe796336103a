/*
 * Quartz job factory that resolves SyncNowMonitoringJob from the DI container, so its IHttpHelper
 * is injected. Jobs are disposed afterwards if they implement IDisposable.
 */
using System;
using Quartz;
using Quartz.Spi;
using Microsoft.Extensions.DependencyInjection;

namespace BravaTia.Ldap.Agent.Jobs
{
    public class SyncNowMonitoringJobFactory : IJobFactory
    {
        private readonly IServiceProvider _serviceProvider;

        public SyncNowMonitoringJobFactory(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        /// <summary>
        /// The bundle is not consulted, so this factory only ever yields SyncNowMonitoringJob.
        /// </summary>
        public IJob NewJob(TriggerFiredBundle bundle, IScheduler scheduler)
        {
            return _serviceProvider.GetService<SyncNowMonitoringJob>();
        }

        public void ReturnJob(IJob job)
        {
            var disposable = job as IDisposable;
            disposable?.Dispose();
        }
    }

}
