namespace BravaTia.Infrastructure.Messaging.Abstractions.RequestEnums;

/// <summary>
/// Kafka message header names under the names the microservices' KafkaClient writes them with;
/// they are the same headers <see cref="KafkaHeaderConstants"/> names, so consumers read them back.
/// </summary>
public static class MessageHeaders
{
    public const string Producer = KafkaHeaderConstants.ProducedByHeaderPropertyName;
    public const string TenantId = KafkaHeaderConstants.TenantIdHeaderPropertyName;
    public const string MessageType = KafkaHeaderConstants.TypeOfMessageHeaderPropertyName;
    public const string ActionType = KafkaHeaderConstants.ActionTypeHeaderPropertyName;
}
