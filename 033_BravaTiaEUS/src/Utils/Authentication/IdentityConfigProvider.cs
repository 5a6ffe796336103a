/*
 * Supplies IdentityServer token validation options through IOptionsMonitor and fills in the
 * authority lazily. On the first Get, a new service scope resolves LoadIdentityUrlDelegate to
 * fetch the identity URL, which is then cached for the provider's lifetime. Later calls only
 * reassign the cached value. A single options object is shared by all callers, and the requested
 * name is ignored.
 */
using IdentityModel.AspNetCore.OAuth2Introspection;
using IdentityServer4.AccessTokenValidation;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using System.Linq;

namespace BravaTia.EUS.Utils.Authentication
{
    public class IdentityConfigProvider : IOptionsMonitor<IdentityServerAuthenticationOptions>
    {
        const string ConfigAudienceValue = "bravatia.eus.api";

        readonly IdentityServerAuthenticationOptions _options = new IdentityServerAuthenticationOptions
            {
                ApiName = ConfigAudienceValue,
                RequireHttpsMetadata = false,
                TokenRetriever = req =>
                {
                    var jwtRetrieval = TokenRetrieval.FromAuthorizationHeader();
                    var sseRetrieval = TokenRetrieval.FromQueryString();

                    // Browsers cannot set headers on WebSocket or server-sent-event connections,
                    // so hub requests read the token from the query string. Any path under a hub
                    // route counts, for example /LogWindowHub/negotiate.
                    var isSignalRRequest = AllSignalREndpoints.Any(e => req.Path.StartsWithSegments(e));

                    return !isSignalRRequest ? jwtRetrieval(req) : sseRetrieval(req);
                }
            };

        readonly IServiceScopeFactory _serviceScopeFactory;

        string _identityUrl = null;

        public IdentityConfigProvider(IServiceScopeFactory serviceScopeFactory)
        {
            _serviceScopeFactory = serviceScopeFactory;
        }

        public IdentityServerAuthenticationOptions Get(string name)
        {
            if (_identityUrl == null)
            {
                // A scope is needed because the delegate is registered as scoped, while this
                // provider is registered as a singleton.
                using (var serviceScope = _serviceScopeFactory.CreateScope())
                {
                    var identityUrlDelegate = serviceScope.ServiceProvider.GetRequiredService<LoadIdentityUrlDelegate>();
                    _identityUrl = identityUrlDelegate();
                }
            }

            _options.Authority = _identityUrl;
            return _options;
        }

        public System.IDisposable OnChange(System.Action<IdentityServerAuthenticationOptions, string> listener)
        {
            return null;
        }

        public IdentityServerAuthenticationOptions CurrentValue => Get(Options.DefaultName);

        /// <summary>
        /// This list must hold the same paths as the MapHub calls in Startup. Otherwise the token
        /// for that hub is read from the header instead.
        /// </summary>
        private static readonly string[] AllSignalREndpoints = new string[]
            {
                "/PersonalDashboardAgentActionsHub",
                "/pushNotificationsHub",
                "/LogWindowHub",
                "/AgentsHub"
            };
    }
}
