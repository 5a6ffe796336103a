/*
 * Quartz job factory that resolves each job from the dependency-injection container by the job
 * detail's type, yielding null if none is registered or the result is not an IJob, and disposes
 * jobs that implement IDisposable when Quartz returns them.
 */
using Quartz;
using Quartz.Spi;
using System;

namespace BravaTia.Ldap.Service.Jobs {
    public class QuartzJobFactory : IJobFactory {
        private readonly IServiceProvider _serviceProvider;

        public QuartzJobFactory(IServiceProvider serviceProvider) {
            _serviceProvider = serviceProvider;
        }

        public IJob NewJob(TriggerFiredBundle bundle, IScheduler scheduler) {
            var service = _serviceProvider.GetService(bundle.JobDetail.JobType);
            
            return service as IJob;
        }

        public void ReturnJob(IJob job) {
            (job as IDisposable)?.Dispose();
        }
    }
}
