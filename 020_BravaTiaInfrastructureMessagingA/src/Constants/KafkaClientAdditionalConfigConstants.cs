namespace BravaTia.Infrastructure.Messaging.Abstractions.Constants;

/// <summary>
/// Constants for kafka config assemble
/// </summary>
public static class KafkaClientAdditionalConfigConstants
{
    /// <summary>
    /// Prefix that will be used to search for Kafka additional client configuration in config builder
    /// <example>
    /// The prefix is Infrastructure__KafkaAdditionalSettings__ and section path in the config is "Infrastructure:KafkaAdditionalSettings:SaslPassword" 
    /// now parameter is SaslPassword and will be used to parse KafkaAdditionalSettings object <see cref="Models.KafkaAdditionalSettings"/>
    /// </example>
    /// </summary>
    public const string KafkaAdditionalSettingsPrefix = "Infrastructure__KafkaAdditionalSettings__";
}
