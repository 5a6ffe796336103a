using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Confluent.Kafka;
using BravaTia.Infrastructure.Messaging.Abstractions.Models;

namespace BravaTia.Infrastructure.Messaging.Abstractions.Produce;

/// <summary>
/// Abstraction for the BravaTia kafka producer using Kafka .Net client
/// </summary>
public interface IBravaTiaKafkaProducer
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
    /// Sends the message with an async call and returns the produce result
    /// </summary>
    Task<ProduceResult> ProduceAsync<TValue>(TValue value, string tenantId, string? actionType = null, IList<Header>? customHeaders = null, CancellationToken cancellationToken = default);
    
    /// <summary>
    /// Sends the message with an async call and returns the produce result
    /// </summary>
    Task<ProduceResult> ProduceAsync<TKey, TValue>(TKey key, TValue value, string tenantId, string? actionType = null, IList<Header>? customHeaders = null, CancellationToken cancellationToken = default);
    
    /// <summary>
    /// Sends the message with a callback result delegate
    /// </summary>
    void Produce<TValue>(TValue value, string tenantId, string? actionType = null, IList<Header>? customHeaders = null, Action<ProduceResult>? callback = null);

    /// <summary>
    /// Sends the message with a callback result delegate
    /// </summary>
    void Produce<TKey, TValue>(TKey key, TValue value, string tenantId, string? actionType = null, IList<Header>? customHeaders = null, Action<ProduceResult>? callback = null);
}
