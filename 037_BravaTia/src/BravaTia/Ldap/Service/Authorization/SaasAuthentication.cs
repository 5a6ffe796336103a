/*
 * Authenticates the saas scheme: the part of the Authorization header after the scheme prefix is
 * validated as a JWT against a symmetric key made from the configured AuthSecret, and the outcome
 * maps to NoResult, Fail or Success. Issuer and audience checks are off, which leaves the
 * signature and the library's default checks, such as lifetime.
 */
using System;
using System.Text;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using BravaTia.Ldap.Models.Interface;

namespace BravaTia.Ldap.Service.Authorization
{
    public class SaasAuthenticationOptions : AuthenticationSchemeOptions
    {
    }

    /// <summary>
    /// The "saas" scheme of SaaS mode: "Authorization: saas &lt;token&gt;", a token signed with the
    /// service's AuthSecret (as api/auth issues); its claims (customer_name, name, email) become the
    /// caller's.
    /// </summary>
    public class SaasAuthenticationHandler : AuthenticationHandler<SaasAuthenticationOptions>
    {
        public const string SchemeName = "saas";
        private readonly ILdapServiceAppConfig _appConfig;

        public SaasAuthenticationHandler(IOptionsMonitor<SaasAuthenticationOptions> options, ILoggerFactory logger,
            UrlEncoder encoder, ILdapServiceAppConfig appConfig) : base(options, logger, encoder)
        {
            _appConfig = appConfig;
        }

        protected override async Task<AuthenticateResult> HandleAuthenticateAsync()
        {
            string header = Request.Headers.Authorization;
            // The prefix match ignores case, so "SAAS abc" is accepted; other schemes such as
            // Bearer get NoResult rather than Fail, so their handlers still run.
            if (string.IsNullOrEmpty(header) || !header.StartsWith(SchemeName + " ", StringComparison.OrdinalIgnoreCase))
            {
                return AuthenticateResult.NoResult();
            }

            // Example: for "saas  eyJ..." Substring drops the five characters "saas " and Trim
            // removes the extra space.
            var result = await new JsonWebTokenHandler().ValidateTokenAsync(header.Substring(SchemeName.Length + 1).Trim(),
                new TokenValidationParameters
                {
                    IssuerSigningKey = new SymmetricSecurityKey(Encoding.ASCII.GetBytes(_appConfig.AuthSecret)),
                    ValidateIssuer = false,
                    ValidateAudience = false
                });
            if (!result.IsValid)
            {
                // When validation raised an exception, its message becomes the failure reason.
                return AuthenticateResult.Fail(result.Exception?.Message ?? "Invalid saas token");
            }

            var principal = new System.Security.Claims.ClaimsPrincipal(result.ClaimsIdentity);
            return AuthenticateResult.Success(new AuthenticationTicket(principal, Scheme.Name));
        }
    }
}
