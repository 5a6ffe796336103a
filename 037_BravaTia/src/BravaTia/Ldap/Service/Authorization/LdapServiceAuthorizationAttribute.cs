using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Authorization;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Service.Infrastructure;

namespace BravaTia.Ldap.Service.Authorization
{
    /// <summary>
    /// Requires an authenticated caller: on premise through the default "Bearer" scheme (the
    /// service's own AuthSecret token when security is off, the identity server's when on); in SaaS
    /// mode through "Bearer" or "saas".
    /// </summary>
    public class LdapServiceAuthorizationAttribute : AuthorizeAttribute
    {
        public LdapServiceAuthorizationAttribute()
        {
            if (new LdapServiceAppConfig(new LdapServiceConfigPath()).SaasMode)
            {
                AuthenticationSchemes = $"{JwtBearerDefaults.AuthenticationScheme},{SaasAuthenticationHandler.SchemeName}";
            }
        }
    }
}
