/*
 * Authenticates every request with an empty identity under the OnPrem scheme unless configuration
 * turns cloud mode on, in which case it abstains. The flag is read on each call, so a reloaded
 * value takes effect on the next request.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Logging;
using System.Text.Encodings.Web;
using Microsoft.Extensions.Configuration;

namespace BravaTia.CloudBrokerAgent.WebApi.Extensions.AuthExtension.OnPrem;

public class OnPremAuthenticationHandler : AuthenticationHandler<OnPremAuthenticationOptions>
{
    private readonly IConfiguration _configuration;

    public OnPremAuthenticationHandler(
        IOptionsMonitor<OnPremAuthenticationOptions> options,
        ILoggerFactory logger,
        UrlEncoder encoder,
        ISystemClock clock,
        IConfiguration configuration)
        : base(options, logger, encoder, clock)
    {
        _configuration = configuration;
    }

    /// <summary>
    /// Authenticate the request on-prem.
    /// </summary>
    /// <returns>Authenticated result</returns>
    protected override Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        // A missing Infrastructure:CloudMode section binds to the default false, so on-prem
        // authentication applies unless the flag is set.
        var cloudMode = _configuration.GetSection("Infrastructure:CloudMode").Get<bool>();

        if (cloudMode)
        {
            // NoResult leaves the decision to other schemes or to authorization instead of failing
            // the request.
            return Task.FromResult(AuthenticateResult.NoResult());
        }
        try
        {
            // The identity has no claims, but its scheme name serves as the authentication type,
            // which makes IsAuthenticated true.
            var claimsIdentity = new ClaimsIdentity(Scheme.Name);
            var claimsPrincipal = new ClaimsPrincipal(claimsIdentity);
            var ticket = new AuthenticationTicket(claimsPrincipal, Scheme.Name);

            return Task.FromResult(AuthenticateResult.Success(ticket));
        }
        catch (Exception exception)
        {
            return Task.FromResult(AuthenticateResult.Fail($"OnPrem session is invalid, {exception.Message}"));
        }
    }
}
