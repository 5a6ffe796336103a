using BravaTia.Infrastructure.Messaging.Abstractions.Enums;

namespace BravaTia.Infrastructure.Messaging.Abstractions.Models;

/// <summary>
/// Holder for kafka produce result and raw result (optional)
/// </summary>
public class ProduceResult
{
    /// <summary>
    /// Produce result <see cref="Result"/>
    /// </summary>
    public Result Result { get; set; }

    /// <summary>
    /// Raw Kafka produce result can be anythings (from the <see cref="Confluent.Kafka.DeliveryResult{TKey,TValue}" />
    /// to the Exception that occurred
    /// </summary>
    public object? RawResult { get; set; }
}
