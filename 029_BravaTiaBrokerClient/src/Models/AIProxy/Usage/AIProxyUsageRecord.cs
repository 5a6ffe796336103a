using System.Text.Json.Serialization;
using BravaTia.BrokerClient.Models.AIProxy.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BravaTia.BrokerClient.Models.AIProxy.Usage;

/// <summary>
/// Represents a single AI Model usage transaction with detailed context.
/// </summary>
public class AIProxyUsageRecord
{
    /// <summary>
    /// User identity extracted from JWT token containing:
    /// - Email: from "email" claim
    /// - FullName: from "last_name" + "first_name" claim
    /// - ID: if exist 
    /// </summary>
    public UserIdentityInfo UserIdentity { get; set; } = new();

    /// <summary> LLM provider responsible for generating the response </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumConverter))]
    [JsonPropertyName("LLMProviderType")]
    public LLMProviderType LLMProviderType { get; set; }

    /// <summary>
    /// Both converters write the enum as its name under either JSON library. OperatingMode defaults
    /// to Passthrough.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumConverter))]
    public ProxyOperatingMode OperatingMode { get; set; } = ProxyOperatingMode.Passthrough;

    /// <summary> Full request time (UTC or DateTimeOffset) </summary>
    public DateTime RequestTime { get; set; }

    /// <summary> Full response time (UTC or DateTimeOffset) </summary>
    public DateTime ResponseTime { get; set; }

    /// <summary> AI Model name with version (e.g., "gpt-4o") </summary>
    public string Model { get; set; } = string.Empty;

    /// <summary>
    /// Units default to "Tokens" and "USD" when not set.
    /// </summary>
    public string UnitOfUsage { get; set; } = "Tokens";

    public string UnitOfCost { get; set; } = "USD";

    /// <summary> Number of tokens in the prompt sent to the LLM provider </summary>
    public int InputTokens { get; set; }

    /// <summary> Number of tokens in the LLM provider's response </summary>
    public int OutputTokens { get; set; }

    /// <summary> Total tokens consumed (InputTokens + OutputTokens) </summary>
    public int TotalTokens { get; set; }

    /// <summary> Host machine (no port, no Docker suffix) </summary>
    public string Hostname { get; set; } = string.Empty;

    /// <summary> Cost for this record in USD </summary>
    public decimal Cost { get; set; }

    /// <summary>
    /// Instance identifier for logging/tracking purposes (long form, e.g., "gpt-4o-mini").
    /// Multiple instances can use the same pipe for cost calculation.
    /// </summary>
    public string LLMProviderConfigId { get; set; } = string.Empty;

    /// <summary>
    /// An empty value means the key is unset; the getter then builds it anew on every read.
    /// </summary>
    private string _uniqueKey = string.Empty;

    /// <summary>
    /// Unique key for event deduplication at Kafka and business log level.
    /// Format: {UnixTimeMilliseconds}-{UserEmail}-{Model}
    /// Example: "1732454400123-user@domain.example-gpt4o" or "1732454400123-user@domain.example-sonnet4"
    /// Includes user email and AI model name to prevent duplicate events and ensure unique identification.
    /// Uses sufficient precision for high-frequency events to avoid collisions.
    /// </summary>
    public string UniqueKey
    {
        // An explicit key wins. Setting it to null or "" switches back to the computed key, which
        // then follows later changes to RequestTime, the user or Model.
        get => string.IsNullOrEmpty(_uniqueKey) ? BuildUniqueKey() : _uniqueKey;
        set => _uniqueKey = value;
    }

    private string BuildUniqueKey()
    {
        // Returns empty when RequestTime is unset, so all such records share one empty key.
        // Otherwise Kind is ignored and the clock time is read as UTC, so a Local value is not
        // converted. The user part is the first non-null of email, id, key name, key hint and user
        // name. Only null is skipped, so an empty email yields a key like "1732454400123--gpt-4o".
        if (RequestTime == default)
            return string.Empty;

        // Convert timestamp to Unix milliseconds for consistency with other brokers
        var timestampMs = new DateTimeOffset(DateTime.SpecifyKind(RequestTime, DateTimeKind.Unspecified), TimeSpan.Zero).ToUnixTimeMilliseconds();

        // Extract user email for inclusion in the key
        var userEmail = UserIdentity?.UserEmail ?? UserIdentity?.UserId ?? UserIdentity?.ApiKeyName ?? UserIdentity?.ApiKeyHint ?? UserIdentity?.UserName ?? "unknown-user";

        // Include timestamp, user email, and model for unique identification
        // Format: {timestampMs}-{userEmail}-{model}
        return $"{timestampMs}-{userEmail}-{Model ?? string.Empty}";
    }
}
