/*
 * Supplies access tokens, the server URL and the customer ID, behaving differently in cloud and
 * non-cloud mode. In non-cloud mode it fetches a token itself with client credentials and caches
 * it in static fields shared by every instance, along with an expiry time. It also copies the
 * customer claim from that token into Config. In cloud mode, or when the auth flow is enabled, it
 * takes the token from the current HTTP request: from the Authorization header, or from the
 * access_token query value on WebSocket requests. Failures while getting a token or customer ID
 * are logged and turned into fallback return values rather than thrown.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Net.Http.Headers;
using System.Security.Claims;
using IdentityModel.Client;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using Microsoft.Net.Http.Headers;
using BravaTia.Shared;
using BravaTia.Shared.DI;
using BravaTia.Shared.DIDependencies.Logging;
using BravaTia.Shared.Models.Config.Responses;

namespace BravaTia.EUS.Services
{
    public class AuthenticationProvider : IAuthenticationProvider
    {
        /// <summary>
        /// Static, so the cached token and its expiry are shared across all instances in the
        /// process.
        /// </summary>
        private static DateTime _expireAt;
        private static SecurityServiceToken _accessToken;
        private const string _grantType = "client_credentials";
        private readonly IHttpContextAccessor _httpContextAccessor;

        /// <summary>
        /// Computed again on every read; it is not cached.
        /// </summary>
        public string CustomerId => GetCustomerId();

        private IConfig Config { get; }
        private ILogger Logger { get; }
        private IHttpClientFactory HttpClientFactory { get; }

        public AuthenticationProvider(IConfig config,
            IHttpClientFactory httpClientFactory,
            ILogger logger,
            IHttpContextAccessor httpContextAccessor)
        {
            Config = config;
            HttpClientFactory = httpClientFactory;
            Logger = logger;
            _httpContextAccessor = httpContextAccessor;
        }

        /// <summary>
        /// Refreshes the cached token only in non-cloud mode, then returns whichever token
        /// GetRelevantAccessToken picks for the current mode.
        /// </summary>
        public async Task<string> GetAccessToken(bool force = false)
        {
            try
            {
                // True when nothing is cached yet (a null token makes both tests pass) or when a
                // secured token is empty. An unsecured token with an empty string does not count,
                // so it is refreshed only on expiry.
                var isorExpired = string.IsNullOrEmpty(_accessToken?.AccessToken) && _accessToken?.UseSecurity != false;
                if (!Config.IsCloudMode && (isorExpired || _expireAt <= DateTime.Now || force))
                {
                    _accessToken = await MakeAuthentication().ConfigureAwait(false);
                    // Expiry is set five minutes early. ExpiresIn 3600 refreshes after 55 minutes,
                    // and the unsecured 600 refreshes after 5.
                    _expireAt = DateTime.Now.AddSeconds(_accessToken.ExpiresIn).AddMinutes(-5);;

                    if (_accessToken.UseSecurity)
                    {
                        // First throws if the claim is missing. The catch below then returns an
                        // empty string, although the new token is already cached.
                        string customerId = (new JwtSecurityTokenHandler().ReadToken(_accessToken.AccessToken) as JwtSecurityToken).Claims
                            .First(claim => claim.Type == "client_customer_name").Value;
                        Config.CustomerId = customerId;

                        Logger.Debug(FunctionalPart.AuthenticationProvider, $"GOT customer ID", customerId);
                    }
                }

                // In non-cloud mode without the auth flow this is the cached token; otherwise the
                // token comes from the request.
                return GetRelevantAccessToken();
            }
            catch(Exception ex)
            { 
                Logger.Error(ex, FunctionalPart.AuthenticationProvider, $"Failed to retrieve access token: {ex.Message}");
                // Callers receive an empty string rather than an exception when a token cannot be
                // obtained.
                return string.Empty;
            }
        }

        /// <summary>
        /// Non-cloud mode returns the configured address; cloud mode asks the config service for
        /// it, passing the request's token.
        /// </summary>
        public async Task<string> GetServerUrl()
        {
            if (!Config.IsCloudMode)
                return Config.ServerBaseAddress;

            var client = HttpClientFactory.CreateClient("HttpClientWithUntrustedSSL").WithTimeout(Config.ServerRequestTimeout);
            var bravatiaResponse = await client
                .LoadBravatiaServerUrl(new BravatiaServerUrlRequest
                {
                    AccessToken = GetRelevantAccessToken(),
                    Timeout = TimeSpan.FromSeconds(30),
                    Address = Config.CloudLocation + "/api/v1/config/server-url"
                }).ConfigureAwait(false);

            return bravatiaResponse;
        }

        /// <summary>
        /// Decodes the token and checks whether its client_id starts with
        /// "bravatia.personaldashboard"; it is false when security is off or the claim is absent.
        /// </summary>
        public async Task<bool> IsPersonalDashboardToken()
        {
            if (!Config.UseSecurity)
                return false;

            var accessToken = await GetAccessToken();

            var clientId = (new JwtSecurityTokenHandler().ReadToken(accessToken) as JwtSecurityToken).Claims
                .FirstOrDefault(claim => claim.Type == "client_id")?
                .Value;

            return clientId != null && clientId.StartsWith("bravatia.personaldashboard");
        }

        /// <summary>
        /// Non-cloud mode returns the value GetAccessToken stored in Config. Cloud mode decodes the
        /// request's token. Errors return a marker string instead of throwing.
        /// </summary>
        private string GetCustomerId()
        {
            try
            {
                if (!Config.IsCloudMode)
                    return Config.CustomerId;

                return GetCustomerIdFromToken(GetRelevantAccessToken());
            }
            catch (Exception ex)
            {
                Logger.Error(FunctionalPart.AuthenticationProvider, "Failed to get customerId. " + ex.Message);
                return "!!Error: Failed to get customerId!!";
            }
        }

        /// <summary>
        /// Checks run in order: cached token for non-cloud mode without the auth flow, then no
        /// HttpContext, then WebSocket handling, then the Authorization header.
        /// </summary>
        private string GetRelevantAccessToken()
        {
            if (!Config.IsCloudMode && !Config.EnableAuthFlow)
            {
                return _accessToken?.AccessToken ?? string.Empty;
            }

            if (_httpContextAccessor.HttpContext is null)
            {
                Logger.Warning(FunctionalPart.AuthenticationProvider, "GetRelevantAccessToken: HttpContext is null, cannot retrieve token for PKCE flow.");
                return string.Empty;
            }

            var authHeader = _httpContextAccessor.HttpContext.Request.Headers[HeaderNames.Authorization];
            if (_httpContextAccessor.HttpContext.WebSockets.IsWebSocketRequest)
            {
                _httpContextAccessor.HttpContext.Request.Headers.TryGetValue(HeaderNames.UserAgent, out var userAgent);

                // Bypass SignalR signal connections (e.g., keep-alive pings) to prevent them from 
                // overwriting the latest access token in _accessToken. If these reconnect attempts 
                // were authenticated, they would replace the latest user access token with 
                // potentially expired old access tokens, causing authentication issues
                // for new SignalR reconnect attempts and failures of key SignalR API invocations.
                if (StringValues.IsNullOrEmpty(userAgent) || userAgent.ToString().StartsWith("Microsoft SignalR",
                        StringComparison.InvariantCultureIgnoreCase))
                {
                    return _accessToken?.AccessToken ?? string.Empty;
                }

                // WebSocket requests that are not SignalR keep-alive connections can carry the
                // token in the access_token query value.
                if (_httpContextAccessor.HttpContext.Request.Query.TryGetValue("access_token", out var accessToken))
                {
                    return accessToken.FirstOrDefault() ?? string.Empty;
                }
            }

            // A request without an Authorization header yields an empty token, not an error.
            if (authHeader == StringValues.Empty)
            {
                return string.Empty;
            }

            var authToken = authHeader.First();
            // Any other header scheme throws; GetAccessToken catches this, but GetServerUrl does
            // not.
            if (!authToken.StartsWith("Bearer", StringComparison.OrdinalIgnoreCase))
            {
                throw new Exception(
                    "Request was sent with an invalid Authorization header value format. Authorization header value should be in the following format: 'Bearer AUTHORIZATION_TOKEN'");
            }

            // Removes every case-insensitive "Bearer" in the value and trims, so "Bearer abc"
            // becomes "abc".
            return authToken.Replace("Bearer", "", StringComparison.OrdinalIgnoreCase).Trim();
        }

        /// <summary>
        /// Loads the security settings and, if security is on, requests a client-credentials token
        /// from SecurityUrl + "/connect/token" with the configured scope. Otherwise it returns an
        /// empty unsecured token that lasts 600 seconds.
        /// </summary>
        private async Task<SecurityServiceToken> MakeAuthentication()
        {
            var client = HttpClientFactory.CreateClient("HttpClientWithUntrustedSSL").WithTimeout(Config.ServerRequestTimeout);
            var serverSettings = await client.LoadSecurityServiceSettings(Config).ConfigureAwait(false);
            if (serverSettings.UseSecurity)
            {
                var tokenRequest = new TokenRequest
                {
                    ClientId = Config.ClientId,
                    ClientSecret = Config.ClientSecret,
                    Address = serverSettings.SecurityUrl + "/connect/token",
                    GrantType = _grantType
                };
                tokenRequest.Parameters.Add("scope", Config.Scope);

                var tokenResponse = await client.RequestTokenAsync(tokenRequest).ConfigureAwait(false);
                // A token error is thrown as an ApplicationException, which GetAccessToken logs
                // and turns into an empty string.
                if (tokenResponse.IsError)
                {
                    throw new ApplicationException(
                        $"Failed to take token with error {tokenResponse.ErrorType} {tokenResponse.Error} {tokenResponse.HttpResponse?.StatusCode}");
                }

                // GetServerUrl runs here only on the non-cloud path, so BravatiaServerUrl is the
                // configured ServerBaseAddress.
                var accessToken = new SecurityServiceToken
                {
                    AccessToken = tokenResponse.AccessToken,
                    ExpiresIn = tokenResponse.ExpiresIn,
                    Scope = tokenResponse.Scope,
                    TokenType = tokenResponse.TokenType,
                    BravatiaServerUrl = await GetServerUrl(),
                    UseSecurity = true
                };

                return accessToken;
            }

            var unsecuredAccessToken = new SecurityServiceToken
            {
                AccessToken = string.Empty,
                ExpiresIn = 600, //10 mins
                BravatiaServerUrl = await GetServerUrl(),
                UseSecurity = false
            };

            return unsecuredAccessToken;
        }

        /// <summary>
        /// Prefers the customer_name claim and falls back to client_customer_name; it returns null
        /// when neither is present.
        /// </summary>
        private string GetCustomerIdFromToken(string accessToken)
        {
            var claims = new JwtSecurityTokenHandler().ReadJwtToken(accessToken).Claims.ToList();
            var clientCustomerClaim = claims.FirstOrDefault(c => c.Type == "customer_name") ?? 
                                      claims.FirstOrDefault(claim => claim.Type == "client_customer_name");

            return clientCustomerClaim?.Value;
        }
    }
}
