/*
 * Runs the web host as a Windows service and logs each lifecycle step before handing it to
 * WebHostService.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.WindowsServices;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using BravaTia.Ldap.Models.Interface;

namespace BravaTia.Ldap.Service.Infrastructure
{
    public class LDAPService : WebHostService
    {
        private readonly ILogger _logger;

        public LDAPService(IWebHost host)
            : base(host)
        {
            // The logger is resolved from the host's container, so the host must already be built
            // with logging registered, or this call throws.
            _logger = host.Services.GetRequiredService<ILogger<LDAPService>>();
        }

        protected override void OnStarting(string[] args)
        {
            _logger.LogInformation("Service is starting");
            base.OnStarting(args);
        }

        protected override void OnStarted()
        {
            _logger.LogInformation("Service started");
            base.OnStarted();
        }

        protected override void OnStopping()
        {
            _logger.LogInformation("Service is being stopped");
            base.OnStopping();
        }
    }
}
