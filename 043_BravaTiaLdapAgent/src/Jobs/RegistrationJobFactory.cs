/*
 * Quartz job factory that asks the DI container for a RegistrationJob, so its constructor gets the
 * injected IHttpHelper. Returned jobs are disposed when they implement IDisposable.
 */
using System;
using Quartz;
using Quartz.Spi;
using Microsoft.Extensions.DependencyInjection;

namespace BravaTia.Ldap.Agent.Jobs
{
    public class RegistrationJobFactory : IJobFactory
    {
        private readonly IServiceProvider _serviceProvider;

        public RegistrationJobFactory(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        /// <summary>
        /// The bundle is ignored, so every trigger on a scheduler using this factory runs a
        /// RegistrationJob.
        /// </summary>
        public IJob NewJob(TriggerFiredBundle bundle, IScheduler scheduler)
        {
            return _serviceProvider.GetService<RegistrationJob>();
        }

        public void ReturnJob(IJob job)
        {
            var disposable = job as IDisposable;
            disposable?.Dispose();
        }
    }

}
