/*
 * Carries authentication settings posted as JSON, with each property bound by Newtonsoft to the
 * JSON key of the same name.
 */
using Newtonsoft.Json;

namespace BravaTia.Ldap.Models.Request
{
    public class ConfigureAuthRequest
    {
        [JsonProperty("EnableSecurity")]
        public bool EnableSecurity { get; set; }

        [JsonProperty("Username")]
        public string Username { get; set; }

        [JsonProperty("Authority")]
        public string Authority { get; set; }

        [JsonProperty("Audience")]
        public string Audience { get; set; }

        [JsonProperty("ClientId")]
        public string ClientId { get; set; }

        /// <summary>
        /// Left out of ToString, which prints asterisks in its place.
        /// </summary>
        [JsonProperty("ClientSecret")]
        public string ClientSecret { get; set; }

        [JsonProperty("ClientScope")]
        public string ClientScope { get; set; }

        /// <summary>
        /// Builds a single log line of every setting; all values except ClientSecret appear exactly
        /// as set.
        /// </summary>
        public override string ToString()
        {
            return
                $"EnableSecurity = {EnableSecurity}; Authority = {Authority}; Audience = {Audience}; ClientId = {ClientId}; ClientSecret = ***; ClientScope = {ClientScope}; Username = {Username}";
        }
    }
}
