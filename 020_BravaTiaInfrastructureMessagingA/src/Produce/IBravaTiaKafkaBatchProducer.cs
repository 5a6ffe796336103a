using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BravaTia.Infrastructure.Messaging.Abstractions.Models;

namespace BravaTia.Infrastructure.Messaging.Abstractions.Produce;

/// <summary>
/// Abstraction for the BravaTia kafka batch producer using Kafka .Net client
/// </summary>
public interface IBravaTiaKafkaBatchProducer
{ 
    /// <summary>
    /// Unique producer identifier
    /// </summary>
    string Identifier { get; }
    
    /// <summary>
    /// Kafka topic name
    /// </summary>
    string TopicName { get; } 

    /// <summary>
    /// Produces a whole batch of messages using a transactional producer
    /// </summary>
    Task<ProduceResult> ProduceAsync<TValue>(ICollection<ProducerBatchMessage<TValue>> messages, string tenantId, string? actionType = null, CancellationToken cancellationToken = default);

    /// <summary>
    /// Produces a whole batch of messages using a transactional producer
    /// </summary>
    Task<ProduceResult> ProduceAsync<TKey, TValue>(ICollection<ProducerBatchMessage<TKey, TValue>> messages, string tenantId, string? actionType = null, CancellationToken cancellationToken = default);
}
