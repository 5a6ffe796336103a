using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Confluent.Kafka;
using BravaTia.Infrastructure.Messaging.Abstractions.Models;

namespace BravaTia.Infrastructure.Messaging.Abstractions.Consume;

/// <summary>
/// Abstraction for the BravaTia kafka consumer using Kafka .Net client
/// </summary>
public interface IBravaTiaKafkaConsumer
{
    /// <summary>
    /// Unique consumer identifier
    /// </summary>
    string Identifier { get; }
    
    /// <summary>
    /// List of the topic names for the subscription
    /// </summary>
    IEnumerable<string> TopicNames { get; }

    /// <summary>
    /// Starts consuming messages and handles them with a provided handler function
    /// </summary>
    /// <param name="handlerFunction">Function that handles consumed messages</param>
    /// <param name="cancellationToken">Cancellation token</param>
    Task StartConsumingMessagesAsync(Func<ConsumeResult<string, string>, BravaTiaMessageMetadata, Task> handlerFunction, CancellationToken cancellationToken);
}
