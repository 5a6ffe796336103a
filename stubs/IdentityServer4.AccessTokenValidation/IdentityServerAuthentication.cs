// Stand-in for the IdentityServer4.AccessTokenValidation package (not served): validates the access
// tokens of an identity server (discovery + JWKS at Authority, audience ApiName) with JwtBearer,
// reading the token with TokenRetriever; the options come from IOptionsMonitor<IdentityServerAuthenticationOptions>.
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace IdentityServer4.AccessTokenValidation
{
    /// <summary>
    /// Only four of the package's options are carried. There is no ApiSecret or SupportedTokens, so
    /// only JWT access tokens are validated, never reference tokens by introspection.
    /// </summary>
    public class IdentityServerAuthenticationOptions : AuthenticationSchemeOptions
    {
        public string Authority { get; set; }
        public string ApiName { get; set; }
        public bool RequireHttpsMetadata { get; set; } = true;
        public Func<HttpRequest, string> TokenRetriever { get; set; }
    }

    public static class IdentityServerAuthenticationExtensions
    {
        public static AuthenticationBuilder AddIdentityServerAuthentication(this AuthenticationBuilder builder, string authenticationScheme = "Bearer")
        {
            builder.Services.AddSingleton<IConfigureOptions<JwtBearerOptions>>(provider =>
                new ConfigureNamedOptions<JwtBearerOptions>(authenticationScheme, jwt =>
                {
                    var options = provider.GetRequiredService<IOptionsMonitor<IdentityServerAuthenticationOptions>>().Get(authenticationScheme);
                    jwt.Authority = options.Authority;
                    jwt.Audience = options.ApiName;
                    jwt.RequireHttpsMetadata = options.RequireHttpsMetadata;
                    jwt.MapInboundClaims = false;
                    if (options.TokenRetriever != null)
                        jwt.Events = new JwtBearerEvents
                        {
                            OnMessageReceived = context =>
                            {
                                context.Token = options.TokenRetriever(context.Request);
                                return Task.CompletedTask;
                            }
                        };
                }));
            return builder.AddJwtBearer(authenticationScheme, _ => { });
        }
    }
}
