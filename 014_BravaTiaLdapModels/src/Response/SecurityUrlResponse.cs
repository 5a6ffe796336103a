/*
 * ErrorResponse whose four fields serialize under the camelCase names given by JsonProperty, for
 * example SecurityUrl as "securityUrl"; two of the fields are URLs and two are flags.
 */
using Newtonsoft.Json;

namespace BravaTia.Ldap.Models.Response
{
    public class SecurityUrlResponse : ErrorResponse
    {
        [JsonProperty("securityUrl")]
        public string SecurityUrl { get; set; }

        [JsonProperty("useSecurity")]
        public bool UseSecurity { get; set; }

        [JsonProperty("dssUrl")]
        public string DssUrl { get; set; }

        [JsonProperty("useDsConnector")]
        public bool UseDsConnector { get; set; }
    }
}
