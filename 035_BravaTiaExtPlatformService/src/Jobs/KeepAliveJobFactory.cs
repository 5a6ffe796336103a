/*
 * Lets Quartz create KeepAliveJob instances through the dependency-injection container on every
 * trigger firing, ignoring the bundle. It disposes any returned job that implements IDisposable.
 */
using Microsoft.Extensions.DependencyInjection;
using Quartz;
using Quartz.Spi;
using System;

namespace BravaTia.ExtPlatformService.Jobs
{
    public class KeepAliveJobFactory : IJobFactory
    {
        private readonly IServiceProvider _serviceProvider;

        public KeepAliveJobFactory(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public IJob NewJob(TriggerFiredBundle bundle, IScheduler scheduler)
        {
            // GetService returns null when KeepAliveJob is not registered.
            return _serviceProvider.GetService<KeepAliveJob>();
        }

        public void ReturnJob(IJob job)
        {
            if (job is IDisposable disposable)
            {
                disposable.Dispose();
            }
        }
    }
}
