using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Models.Response
{
    /// <summary>
    /// The Agent property has no modifier, so it is private and not seen outside the class.
    /// </summary>
    public class BaseAgentConfigResponse : BaseResponse
    {
        BaseLdapAgentConfig Agent { get; set; }
    }
}
