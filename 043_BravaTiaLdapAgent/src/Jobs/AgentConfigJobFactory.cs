/*
 * Hands Quartz its job instances from the dependency injection container: every fired trigger gets
 * an AgentConfigMonitorJob whatever the bundle holds, and a returned job is disposed if it
 * implements IDisposable.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Quartz;
using Quartz.Spi;

namespace BravaTia.Ldap.Agent.Jobs
{
    public class AgentConfigJobFactory : IJobFactory
    {
        private readonly IServiceProvider _serviceProvider;

        public AgentConfigJobFactory(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public IJob NewJob(TriggerFiredBundle bundle, IScheduler scheduler)
        {
            return _serviceProvider.GetService<AgentConfigMonitorJob>();
        }

        public void ReturnJob(IJob job)
        {
            if (job is IDisposable disposable)
                disposable.Dispose();
        }
    }
}
