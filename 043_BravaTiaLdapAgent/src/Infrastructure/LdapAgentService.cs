using System.ServiceProcess;
using Microsoft.AspNetCore.Hosting;

namespace BravaTia.Ldap.Agent
{
    /// <summary>
    /// Runs the agent's web host as a Windows service: started with the service, stopped with it.
    /// </summary>
    public class LdapAgentService : ServiceBase
    {
        private readonly IWebHost _webHost;

        public LdapAgentService(IWebHost webHost)
        {
            _webHost = webHost;
        }

        protected override void OnStart(string[] args)
        {
            _webHost.Start();
        }

        protected override void OnStop()
        {
            _webHost.StopAsync().GetAwaiter().GetResult();
            _webHost.Dispose();
        }
    }
}
