/*
 * JSON model of a token response in the OAuth 2.0 shape. The keys access_token, expires_in,
 * token_type and scope map onto these properties.
 */
using Newtonsoft.Json;

namespace BravaTia.Ldap.Models.Class
{
    public class SecurityServiceToken
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        [JsonProperty("scope")]
        public string Scope { get; set; }
    }
}
