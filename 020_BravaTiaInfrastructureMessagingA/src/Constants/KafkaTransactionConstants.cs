namespace BravaTia.Infrastructure.Messaging.Abstractions.Constants;

/// <summary>
/// Kafka transactions configuration constants
/// </summary>
public static class KafkaTransactionConstants 
{
    /// <summary>
    /// Default value for TransactionInitTimeout
    /// </summary>
    public const int DefaultTransactionInitTimeoutInSeconds = 60;
}
