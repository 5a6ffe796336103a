/*
 * ErrorResponse that returns a single LdapAgentConfig in Agent.
 */
using BravaTia.Ldap.Models.Config;

namespace BravaTia.Ldap.Models.Response
{
    public class AgentConfigResponse : ErrorResponse
    {
        public LdapAgentConfig Agent { get; set; }
    }
}
