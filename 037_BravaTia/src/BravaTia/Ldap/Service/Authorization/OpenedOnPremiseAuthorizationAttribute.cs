using Microsoft.AspNetCore.Authorization;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Service.Infrastructure;

namespace BravaTia.Ldap.Service.Authorization
{
    /// <summary>
    /// Open on premise (the "onPremise" scheme lets every caller in); in SaaS mode it asks for the
    /// default scheme's token like any other endpoint.
    /// </summary>
    public class OpenedOnPremiseAuthorizationAttribute : AuthorizeAttribute
    {
        public OpenedOnPremiseAuthorizationAttribute()
        {
            if (!new LdapServiceAppConfig(new LdapServiceConfigPath()).SaasMode)
            {
                AuthenticationSchemes = OnPremiseAuthenticationHandler.SchemeName;
            }
        }
    }
}
