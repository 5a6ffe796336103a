/*
 * Holds connection settings read from JSON: cloud location, client type, client id and secret, and
 * base URL, all nullable.
 */
using System.Text.Json.Serialization;

namespace CloudBrokerAgentUI.Core.Models;

public class Receiver
{
    [JsonPropertyName("cloudLocation")]
    public string? CloudLocation { get; set; }

    [JsonPropertyName("clientType")]
    public string? ClientType { get; set; }

    [JsonPropertyName("clientId")]
    public string? ClientId { get; set; }

    [JsonPropertyName("clientSecret")]
    public string? ClientSecret { get; set; }

    [JsonPropertyName("baseUrl")]
    public string? BaseUrl { get; set; }
    /// <summary>
    /// DateCreated is kept as text and defaults to an empty string rather than null.
    /// </summary>
    [JsonPropertyName("dateCreated")]
    public string DateCreated { get; set; } = string.Empty;
}
