namespace BravaTia.Infrastructure.Messaging.Abstractions;

/// <summary>
/// Kafka message header property names
/// </summary>
public static class KafkaHeaderConstants
{ 
    /// <summary>
    /// Tenant ID header property name
    /// </summary>
    public const string TenantIdHeaderPropertyName = "tenant-id";
    
    /// <summary>
    /// Produced-by header property name
    /// </summary>
    public const string ProducedByHeaderPropertyName = "produced-by";
    
    /// <summary>
    /// Type of message header property name
    /// </summary>
    public const string TypeOfMessageHeaderPropertyName = "type-of-message";
    
    /// <summary>
    /// Action type header property name
    /// </summary>
    public const string ActionTypeHeaderPropertyName = "action-type";
}
