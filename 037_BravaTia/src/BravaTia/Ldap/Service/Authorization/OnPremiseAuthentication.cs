/*
 * Pairs an empty options type with the handler of the onPremise scheme. On each authentication
 * call the handler checks SaasMode on the injected app config and either declines or issues a
 * ticket named after the scheme.
 */
using System.Security.Claims;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using BravaTia.Ldap.Models.Interface;

namespace BravaTia.Ldap.Service.Authorization
{
    public class OnPremiseAuthenticationOptions : AuthenticationSchemeOptions
    {
    }

    /// <summary>
    /// The "onPremise" scheme: on premise every request is authenticated (as an identity with no
    /// claims); in SaaS mode it gives no result.
    /// </summary>
    public class OnPremiseAuthenticationHandler : AuthenticationHandler<OnPremiseAuthenticationOptions>
    {
        public const string SchemeName = "onPremise";
        private readonly ILdapServiceAppConfig _appConfig;

        public OnPremiseAuthenticationHandler(IOptionsMonitor<OnPremiseAuthenticationOptions> options, ILoggerFactory logger,
            UrlEncoder encoder, ILdapServiceAppConfig appConfig) : base(options, logger, encoder)
        {
            _appConfig = appConfig;
        }

        protected override Task<AuthenticateResult> HandleAuthenticateAsync()
        {
            if (_appConfig.SaasMode)
            {
                // NoResult is not a failure, so other registered schemes can still authenticate
                // the request.
                return Task.FromResult(AuthenticateResult.NoResult());
            }

            // Using the scheme name as the authentication type makes IsAuthenticated true, even
            // though the identity has no claims.
            var principal = new ClaimsPrincipal(new ClaimsIdentity(Scheme.Name));
            return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(principal, Scheme.Name)));
        }
    }
}
