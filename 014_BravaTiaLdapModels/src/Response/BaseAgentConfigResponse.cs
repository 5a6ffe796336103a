using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Models.Response
{
    /// <summary>
    /// A response carrying the agent's configuration.
    /// </summary>
    public class BaseAgentConfigResponse : BaseResponse
    {
        public BaseLdapAgentConfig Agent { get; set; }
    }
}
