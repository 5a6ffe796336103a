/*
 * Wraps the web host in LDAPService and hands it to ServiceBase.Run, which blocks while the
 * service runs.
 */
using System.ServiceProcess;
using Microsoft.AspNetCore.Hosting;

namespace BravaTia.Ldap.Service.Infrastructure
{
    public static class WebHostServiceExtensions
    {
        public static void RunAsCustomService(this IWebHost host)
        {
            var svcHost = new LDAPService(host);
            ServiceBase.Run(svcHost);
        }
    }
}
