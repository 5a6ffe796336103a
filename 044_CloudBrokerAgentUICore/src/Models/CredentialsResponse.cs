/*
 * Holds a list of external credentials, bound to the JSON key credentialsList.
 */
using System.Text.Json.Serialization;

namespace CloudBrokerAgentUI.Core.Models
{
    public class CredentialsResponse
    {
        [JsonPropertyName("credentialsList")]
        public List<ExternalCredentialsDto> CredentialsList { get; set; }
    }
}
