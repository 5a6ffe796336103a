// Stands in for Okta.Sdk.Client: the configuration, the private-key token provider (a signed
// client assertion posted to {OktaDomain}oauth2/v1/token, signed through
// Microsoft.IdentityModel.JsonWebTokens) and the API response type.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace Okta.Sdk.Client
{
    public enum AuthorizationMode
    {
        SSWS,
        PrivateKey,
        BearerToken,
    }

    public class Configuration
    {
        public string OktaDomain { get; set; }
        public AuthorizationMode AuthorizationMode { get; set; }
        public string AccessToken { get; set; }
        public string ClientId { get; set; }
        public HashSet<string> Scopes { get; set; }
        public JsonWebKeyConfiguration PrivateKey { get; set; }

        internal Uri Url(string path) => new Uri(new Uri(OktaDomain.EndsWith("/") ? OktaDomain : OktaDomain + "/"), path);
    }

    /// <summary>
    /// A private JSON web key; the constructor throws when the text is not a JSON web key.
    /// </summary>
    public class JsonWebKeyConfiguration
    {
        [JsonPropertyName("kty")] public string Kty { get; set; }
        [JsonPropertyName("kid")] public string Kid { get; set; }
        [JsonPropertyName("alg")] public string Alg { get; set; }
        [JsonPropertyName("e")] public string E { get; set; }
        [JsonPropertyName("n")] public string N { get; set; }
        [JsonPropertyName("d")] public string D { get; set; }
        [JsonPropertyName("p")] public string P { get; set; }
        [JsonPropertyName("q")] public string Q { get; set; }
        [JsonPropertyName("dp")] public string Dp { get; set; }
        [JsonPropertyName("dq")] public string Dq { get; set; }
        [JsonPropertyName("qi")] public string Qi { get; set; }

        public JsonWebKeyConfiguration()
        {
        }

        public JsonWebKeyConfiguration(string jsonString)
        {
            var key = JsonSerializer.Deserialize<JsonWebKeyConfiguration>(jsonString);
            if (string.IsNullOrEmpty(key?.Kty))
            {
                throw new ArgumentException("The text is not a JSON web key: it has no \"kty\".", nameof(jsonString));
            }
            (Kty, Kid, Alg, E, N, D, P, Q, Dp, Dq, Qi) = (key.Kty, key.Kid, key.Alg, key.E, key.N, key.D, key.P, key.Q, key.Dp, key.Dq, key.Qi);
        }
    }

    /// <summary>
    /// Gets an access token with the client-credentials grant and a client assertion signed by the
    /// configured private key.
    /// </summary>
    public class DefaultOAuthTokenProvider
    {
        private static readonly HttpClient Http = new HttpClient();
        private readonly Configuration _configuration;

        public DefaultOAuthTokenProvider(Configuration configuration)
        {
            _configuration = configuration;
        }

        /// <summary>
        /// Each call signs a new assertion and posts a new token request; the real provider keeps
        /// the access token it got and reuses it until it has to be renewed.
        /// </summary>
        public async Task<string> GetAccessTokenAsync()
        {
            var tokenUrl = _configuration.Url("oauth2/v1/token");
            var now = DateTime.UtcNow;
            var assertion = new JsonWebTokenHandler().CreateToken(new SecurityTokenDescriptor
            {
                Issuer = _configuration.ClientId,
                Audience = tokenUrl.ToString(),
                Claims = new Dictionary<string, object> { ["sub"] = _configuration.ClientId, ["jti"] = Guid.NewGuid().ToString() },
                IssuedAt = now,
                NotBefore = now,
                Expires = now.AddMinutes(5),
                SigningCredentials = new SigningCredentials(new JsonWebKey(JsonSerializer.Serialize(_configuration.PrivateKey,
                    new JsonSerializerOptions { DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull })), SecurityAlgorithms.RsaSha256),
            });
            var response = await Http.PostAsync(tokenUrl, new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["grant_type"] = "client_credentials",
                ["scope"] = string.Join(" ", _configuration.Scopes ?? new HashSet<string>()),
                ["client_assertion_type"] = "urn:ietf:params:oauth:client-assertion-type:jwt-bearer",
                ["client_assertion"] = assertion,
            }));
            var body = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
            {
                throw new ApiException((int)response.StatusCode, "Token request failed: " + body);
            }
            return JsonDocument.Parse(body).RootElement.GetProperty("access_token").GetString();
        }
    }

    public class ApiException : Exception
    {
        public int ErrorCode { get; }

        public ApiException(int errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }
    }

    /// <summary>
    /// Keys to their values, as the SDK holds a response's headers.
    /// </summary>
    public class Multimap<TKey, TValue> : Dictionary<TKey, IList<TValue>>
    {
    }

    /// <summary>
    /// One answer of the API: its status, headers, raw body and, on success, the parsed data.
    /// </summary>
    public class ApiResponse<T>
    {
        public HttpStatusCode StatusCode { get; init; }
        public Multimap<string, string> Headers { get; init; }
        public string RawContent { get; init; }
        public T Data { get; init; }
        public object Content => Data;
    }
}
