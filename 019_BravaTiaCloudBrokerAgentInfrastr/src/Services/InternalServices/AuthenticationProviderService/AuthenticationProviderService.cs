/*
 * Obtains an access token for a client, first trying the shared cache under a key built from the
 * ClientId alone. On a cache miss, it builds a separate HttpClient for the request, asks the
 * service at the given URL whether security or cloud mode is enabled, and only then requests a
 * client-credentials token from the reported security endpoint. The resulting
 * SecurityServiceToken, including a tokenless one when security is off, is cached for a few
 * minutes. Failures to read or write the cache are logged and ignored, while failures of the
 * settings call or the token request propagate to the caller.
 */
using IdentityModel.Client;
using Microsoft.Extensions.Logging;
using BravaTia.CloudBrokerAgent.Helpers;
using BravaTia.CloudBrokerAgent.Helpers.Utils;
using BravaTia.CloudBrokerAgent.Infrastructure.Services.CacheService;
using BravaTia.CloudBrokerAgent.Infrastructure.Services.InternalServices.AuthenticationProviderService.Models;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace BravaTia.CloudBrokerAgent.Infrastructure.Services.InternalServices.AuthenticationProviderService;

public class AuthenticationProviderService : IAuthenticationProviderService
{
    /// <summary>
    /// OAuth 2.0 client credentials grant, in which the client authenticates with its own id and
    /// secret.
    /// </summary>
    private const string ClientGrantType = "client_credentials";
    private readonly ILogger<AuthenticationProviderService> _logger;
    private readonly ICloudBrokerAgentCache _cloudBrokerAgentCache;

    /// <summary>
    /// Failures before the cache write leave nothing cached, so the next call tries the network
    /// again.
    /// </summary>
    private async Task<SecurityServiceToken> GetAuthenticationDetailsAsync(TokenRequestDto tokenRequestDto, CancellationToken cancellationToken = default)
    {
        // Attempt to read cached token first
        try
        {
            var cachedToken = _cloudBrokerAgentCache.GetData<SecurityServiceToken>(
                GenerateAccessTokenKey(tokenRequestDto.ClientId));
            // A cached token is returned whether or not it holds an access token.
            if (cachedToken != null)
            {
                _logger.LogInformation("Access token served from cache for ClientId: {ClientId}", tokenRequestDto.ClientId);
                return cachedToken;
            }

            _logger.LogInformation("No cached access token found for ClientId: {ClientId}", tokenRequestDto.ClientId);
        }
        catch (Exception exceptionIgnore)
        {
            // Ignore cache read failures
            _logger.LogWarning(exceptionIgnore, "Failed to read token from cache for ClientId: {ClientId}", tokenRequestDto.ClientId);
        }

        // This handler accepts the server certificate only when validation reports no policy
        // errors; client certificates are not attached automatically.
        using var httpClient = new HttpClient(new HttpClientHandler
        {
            ClientCertificateOptions = ClientCertificateOption.Manual,
            ServerCertificateCustomValidationCallback = (httpRequestMessage, cert, cetChain, policyErrors) =>
            {
                return policyErrors == SslPolicyErrors.None;
            }
        });

        httpClient.BaseAddress = new Uri(NormalizeBasePath(tokenRequestDto.URL));
        // Copies the timeout of the injected client, which registration sets from
        // RequestTimeoutSeconds.
        httpClient.Timeout = HttpClient.Timeout;

        // These defaults (600 seconds, security off) are what is returned and cached when the
        // server reports neither security nor cloud mode.
        var response = new SecurityServiceToken
        {
            AccessToken = string.Empty,
            ExpiresIn = 60 * 10,
            UseSecurity = false,
            IsCloudMode = false
        };

        // Load Security Service Settings
        string? accessToken = null;
        // Not wrapped in a try, so a failing settings call throws out of this method before
        // anything is cached.
        var securityResponse = await LoadSecurityServiceSettingsAsync(httpClient);
        // A token is requested when either flag is set, and cloud mode alone is enough.
        if (securityResponse.UseSecurity || securityResponse.IsCloudMode)
        {
            // Request Token
            try
            {
                // Request the token
                var tokenRequest = new TokenRequest
                {
                    ClientId = !string.IsNullOrEmpty(tokenRequestDto.ClientId)
                        ? tokenRequestDto.ClientId
                        : string.Empty,
                    ClientSecret = !string.IsNullOrEmpty(tokenRequestDto.ClientSecret)
                        ? Encryption.SafeDecrypt(tokenRequestDto.ClientSecret)
                        : string.Empty,
                    Address = $"{securityResponse.SecurityUrl}/connect/token",
                    GrantType = ClientGrantType
                };
                // Scope is sent as an extra form parameter.
                tokenRequest.Parameters.Add("scope", tokenRequestDto.Scope);

                _logger.LogInformation("Requesting token for ClientId: {ClientId}", tokenRequestDto.ClientId);
                var tokenResponse = await httpClient.RequestTokenAsync(tokenRequest, cancellationToken);
                if (tokenResponse.IsError)
                {
                    _logger.LogError(
                        "Token request failed for ClientId: {ClientId}. ErrorType: {ErrorType}, Error: {Error}, StatusCode: {StatusCode}, SecurityUrl: {SecurityUrl}",
                        tokenRequestDto.ClientId, tokenResponse.ErrorType, tokenResponse.Error,
                        tokenResponse.HttpResponse?.StatusCode, securityResponse.SecurityUrl);
                    // Thrown inside the try, so the catch below logs it again and rethrows it.
                    throw new InvalidOperationException(
                        $"Failed to take token with error {tokenResponse.ErrorType} {tokenResponse.Error} {tokenResponse.HttpResponse?.StatusCode}");
                }

                accessToken = tokenResponse.AccessToken;
                response.ExpiresIn = tokenResponse.ExpiresIn;
                response.Scope = tokenResponse.Scope;
                response.TokenType = tokenResponse.TokenType;
                response.AccessToken = accessToken;
                // UseSecurity is set to true even when only cloud mode triggered the request.
                response.UseSecurity = true;
                response.IsCloudMode = securityResponse.IsCloudMode;
                _logger.LogInformation("Successfully obtained token for ClientId: {ClientId}. ExpiresIn: {ExpiresIn}s",
                    tokenRequestDto.ClientId, tokenResponse.ExpiresIn);
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "An error occurred while requesting the token for ClientId: {ClientId}. URL: {Url}",
                    tokenRequestDto.ClientId, tokenRequestDto.URL);
                throw;
            }
        }

        // When no token was requested, this replaces the empty default with null.
        response.AccessToken = accessToken;

        // Cache the token
        try
        {
            // The entry expires after 2 minutes without reads, and after 5 minutes in any case,
            // regardless of the token's ExpiresIn.
            _cloudBrokerAgentCache.SetData(
                GenerateAccessTokenKey(tokenRequestDto.ClientId), 
                response,
                TimeSpan.FromMinutes(5.0), 
                TimeSpan.FromMinutes(2.0));
            _logger.LogInformation("Cached access token for ClientId: {ClientId}", tokenRequestDto.ClientId);
        }
        catch (Exception exceptionIgnore)
        {
            _logger.LogWarning(exceptionIgnore, "Failed to cache access token for ClientId: {ClientId}", tokenRequestDto.ClientId);
        }

        return response;
    }

    private static string NormalizeBasePath(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return string.Empty;
        }

        return path.EndsWith('/') ? path : path + "/";
    }

    private static async Task<SecurityUrlResponse> LoadSecurityServiceSettingsAsync(HttpClient httpClient)
    {
        var responseMessage = await httpClient.GetAsync("api/v1/config/security-url");
        // Throws on an unsuccessful status before the body is read.
        await responseMessage.ThrowIfFailedAsync();

        return await responseMessage.Content.ReadAsAsync<SecurityUrlResponse>();
    }

    /// <summary>
    /// The key uses only the ClientId, so requests with the same ClientId but a different URL or
    /// scope share one cached token.
    /// </summary>
    private static string GenerateAccessTokenKey(string clientId)
    {
        return $"CloudBrokerAccessTokenKey{clientId}";
    }

    /// <summary>
    /// The injected client is only used as a source for the timeout value; requests go through the
    /// per-call client built in GetAuthenticationDetailsAsync.
    /// </summary>
    public AuthenticationProviderService(
        ILogger<AuthenticationProviderService> logger,
        HttpClient httpClient,
        ICloudBrokerAgentCache cloudBrokerAgentCache)
    {
        _logger = logger;
        _cloudBrokerAgentCache = cloudBrokerAgentCache;
        HttpClient = httpClient;
    }

    public HttpClient HttpClient { get; }

    /// <summary>
    /// Each call may hit the cache or the network.
    /// </summary>
    public async Task<SecurityServiceToken> GetAccessTokenAsync(TokenRequestDto request, CancellationToken cancellationToken = default)
    {
        return await GetAuthenticationDetailsAsync(request, cancellationToken);
    }
}
