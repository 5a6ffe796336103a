using BravaTia.Microservices.Common;
using Microsoft.Extensions.Configuration;

namespace BravaTia.Ldap.Agent.Models
{
    /// <summary>
    /// Typed view over the agent's appsettings "Settings" section.
    /// </summary>
    public class LdapAgentAppConfig : AppConfig
    {
        public LdapAgentAppConfig(IConfiguration configuration) : base(configuration) { }

        public bool UseHttpsRedirection => GetBool("UseHttpsRedirection", true);
    }
}
