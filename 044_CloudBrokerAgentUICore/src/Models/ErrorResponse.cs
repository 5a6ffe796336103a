/*
 * Binds an error flag and its message to the JSON keys hasError and errorMessage.
 */
using System.Text.Json.Serialization;

namespace CloudBrokerAgentUI.Core.Models
{
    public class ErrorResponse
    {
        [JsonPropertyName("hasError")]
        public bool HasError { get; set; }
        [JsonPropertyName("errorMessage")]
        public string ErrorMessage { get; set; }
    }
}
