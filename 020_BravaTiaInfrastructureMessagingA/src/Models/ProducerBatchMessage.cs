using System.Collections.Generic;
using Confluent.Kafka;

namespace BravaTia.Infrastructure.Messaging.Abstractions.Models;

/// <summary>
/// Message that will be used for batch production
/// </summary>
/// <typeparam name="TValue">Value type</typeparam>
public class ProducerBatchMessage<TValue>
{
    /// <summary>
    /// Message type value
    /// </summary>
    public required TValue Value { get; set; }
    
    /// <summary>
    /// List of Custom Kafka headers for the message
    /// </summary>
    public IList<Header>? CustomHeaders { get; set; }
}

/// <summary>
/// Message that will be used for batch production
/// </summary>
/// <typeparam name="TKey">Key type</typeparam>
/// <typeparam name="TValue">Value type</typeparam>
public class ProducerBatchMessage<TKey, TValue>
{
    /// <summary>
    /// Message type key
    /// </summary>
    public required TKey Key { get; set; }
    
    /// <summary>
    /// Message type value
    /// </summary>
    public required TValue Value { get; set; }
    
    /// <summary>
    /// List of Custom Kafka headers for the message
    /// </summary>
    public IList<Header>? CustomHeaders { get; set; }
}
