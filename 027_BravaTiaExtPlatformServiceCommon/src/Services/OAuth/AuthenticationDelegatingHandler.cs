/*
 * Attaches ServiceNow authentication to outgoing HTTP requests as a message handler in the
 * HttpClient pipeline. SendAsync takes the scheme, host and port of each request, looks up the
 * credentials that ServiceNowCredentialsService cached for that authority, and picks Basic or
 * OAuth2 from their AuthenticationMethod. The OAuth2 path keeps the token on the cached
 * ServiceNowCredentials object itself, so every request to the same authority reuses it until
 * AddUrl replaces the entry or the cache drops it. A 401 or 403 triggers one refresh-token
 * exchange and a single resend.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.Client;
using Microsoft.Extensions.Logging;
using BravaTia.ExtPlatformService.Models.Enum;

using System;
using System.Net;
using System.Text;

namespace BravaTia.ExtPlatformService.Common.Services.OAuth
{

    public class AuthenticationDelegatingHandler : DelegatingHandler
    {
        private readonly ServiceNowCredentialsService _serviceNowCredentials;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly ILogger<AuthenticationDelegatingHandler> _logger;
        private const string _serviceNowTokenEndPoint = "oauth_token.do";
       
       
        public AuthenticationDelegatingHandler(
            ServiceNowCredentialsService serviceNowCredentials,
            IHttpClientFactory httpClientFactory,
            ILogger<AuthenticationDelegatingHandler> logger)
        {
            _serviceNowCredentials = serviceNowCredentials;
            _httpClientFactory = httpClientFactory;
            _logger = logger;
        }

    
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var baseUrl = request.RequestUri.GetLeftPart(UriPartial.Authority);

            var credentialsAndToken = _serviceNowCredentials.Get(baseUrl);

            // An unknown authority, or a URL that Get rejects as not absolute, stops the request
            // before it reaches the inner handler.
            if (credentialsAndToken == null)
            {
                _logger.LogError("Can't find [" + baseUrl + "] in ServiceNowCredentialsService");
                throw new ArgumentNullException("Missing credentials");
            }

            switch (credentialsAndToken.AuthenticationMethod)
            {
                case ServiceNowAuthenticationMethods.Basic:
                    return await SendAsyncBasic(credentialsAndToken, request, cancellationToken);

                case ServiceNowAuthenticationMethods.OAuth2:
                    return await SendAsyncOAuth(credentialsAndToken, request, cancellationToken);

                default:
                    throw new ArgumentOutOfRangeException("Unknown Authentication Method");
            }
        }

        protected async Task<HttpResponseMessage> SendAsyncOAuth(ServiceNowCredentials credentialsAndToken, HttpRequestMessage request, CancellationToken cancellationToken)
        {

            var token = await GetAccessToken(credentialsAndToken);
            request.Headers.Authorization = new AuthenticationHeaderValue(token.TokenType,token.AccessToken);

            var response = await base.SendAsync(request, cancellationToken);
            // There is only one retry. The refreshed token is stored and the request is resent
            // once, and whatever the second response is gets returned, including another 401.
            if (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Forbidden)
            {               
                token = await RefreshAccessToken(credentialsAndToken);
                request.Headers.Authorization = new AuthenticationHeaderValue(token.TokenType, token.AccessToken);
                response = await base.SendAsync(request, cancellationToken);
            }
            return response;
        }

        protected async Task<HttpResponseMessage>SendAsyncBasic(ServiceNowCredentials credentialsAndToken, HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Standard Basic scheme: "user:password" as ASCII, then Base64. For example, user a
            // and password b give "a:b" and the header "Basic YTpi". Characters outside ASCII are
            // encoded as '?'.
            var byteArray = Encoding.ASCII.GetBytes(credentialsAndToken.UserName  + ":" + credentialsAndToken.Password);
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

            return await base.SendAsync(request, cancellationToken);
        }

        private async Task<TokenResponse> GetAccessToken(ServiceNowCredentials credentialsAndToken)
        {
            // A cached token is returned without checking its expiry. Renewal happens only through
            // the 401/403 path in SendAsyncOAuth.
            if (credentialsAndToken.Token != null)
                return credentialsAndToken.Token;

            var client = _httpClientFactory.CreateClient();
            var tokenUrl = new Uri(new Uri(credentialsAndToken.ServiceNowUrl), _serviceNowTokenEndPoint).ToString();

            // Resource-owner password grant using the client id, secret, scope and user
            // credentials, all taken from the cached entry.
            var response = await client.RequestPasswordTokenAsync(new PasswordTokenRequest()
            {
                Address = tokenUrl,
                ClientId = credentialsAndToken.ClientId,
                ClientSecret = credentialsAndToken.ClientSecret,
                Scope = credentialsAndToken.Scope,
                UserName = credentialsAndToken.UserName,
                Password = credentialsAndToken.Password

            });

            if (response.IsError)
            {
                _logger.LogError($"Error getting ServiceNow token: {response.Error} [{response.ErrorDescription}] " +
                    $"Token Url: {tokenUrl} Scope: {credentialsAndToken.Scope} " +
                    $"UserName: {credentialsAndToken.UserName} ClientId: {credentialsAndToken.ClientId} ");
                
                // The failure is logged with the endpoint, scope, user name and client id, but not
                // the password or secret. It reaches the caller as a plain Exception carrying the
                // error code.
                throw new Exception(response.Error);
            }

            // Stored on the shared credentials object so later requests to this authority skip the
            // token call.
            credentialsAndToken.Token = response;
            return response;
        }

        private async Task<TokenResponse> RefreshAccessToken(ServiceNowCredentials credentialsAndToken)
        {
            var client = _httpClientFactory.CreateClient();

            // Uses the refresh token from the current cached Token. This method is only reached
            // after GetAccessToken has set one.
            var response = await client.RequestRefreshTokenAsync(new RefreshTokenRequest()
            {
                Address = new Uri(new Uri(credentialsAndToken.ServiceNowUrl), _serviceNowTokenEndPoint).ToString(),
                RefreshToken = credentialsAndToken.Token.RefreshToken,
                ClientId = credentialsAndToken.ClientId,
                ClientSecret = credentialsAndToken.ClientSecret,
                Scope = credentialsAndToken.Scope
            });

            if (response.IsError)
                throw new Exception(response.Error);

            credentialsAndToken.Token = response;
            return response;
        }

    }

}
