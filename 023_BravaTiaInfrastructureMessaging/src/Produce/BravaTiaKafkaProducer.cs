/*
 * Produces single messages to Kafka, either awaited through ProduceAsync or queued through Produce
 * with an optional callback. The keyless overloads pass NullKafkaMessageKey.Value as the key and
 * delegate to the keyed ones. The keyed overloads name the message by its value type, build it
 * with the base CreateMessage and hand it to the base send method. Exceptions are logged and
 * turned into a Failure result instead of propagating. An extension method finds a registered
 * producer by identifier.
 */
using Microsoft.Extensions.Logging;
using BravaTia.Infrastructure.Messaging.Abstractions.Models;
using BravaTia.Infrastructure.Messaging.Abstractions.Produce;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Confluent.Kafka;

namespace BravaTia.Infrastructure.Messaging.Produce;

public class BravaTiaKafkaProducer : BravaTiaKafkaProducerBase, IBravaTiaKafkaProducer
{
    public BravaTiaKafkaProducer(ProducerSettings settings, ILogger<BravaTiaKafkaProducer> logger) : base(settings, logger)
    {
    }

    public async Task<ProduceResult> ProduceAsync<TValue>(TValue value, string tenantId, string? actionType = null, IList<Header>? customHeaders = null, CancellationToken cancellationToken = default)
        => await ProduceAsync(NullKafkaMessageKey.Value, value, tenantId, actionType, customHeaders, cancellationToken);

    /// <summary>
    /// Any exception from building or awaiting the send is caught and reported as Failure with a
    /// null RawResult, so callers must check Result rather than rely on exceptions.
    /// </summary>
    public async Task<ProduceResult> ProduceAsync<TKey, TValue>(TKey key, TValue value, string tenantId, string? actionType = null, IList<Header>? customHeaders = null, CancellationToken cancellationToken = default)
    {
        try
        {
            var typeOfMessage = typeof(TValue).FullName ?? typeof(TValue).Name;
            var message = CreateMessage(key, value, tenantId, actionType, customHeaders, typeOfMessage);
            return await ProduceAsync(message, typeOfMessage, cancellationToken);
        }
        catch (Exception ex)
        {
            // The log uses FullName only, so it can show null for a type whose message was named
            // by Name.
            Logger.LogError(ex, "BravaTiaKafkaProducer::ProduceAsync. Error producing message with value of type {Type} to topic {TopicName}; ProducerIdentifier {ProducerIdentifier}", typeof(TValue).FullName, TopicName, Identifier);
            return new ProduceResult()
            {
                Result = Abstractions.Enums.Result.Failure,
                RawResult = null
            };
        }
    }

    public void Produce<TValue>(TValue value, string tenantId, string? actionType = null, IList<Header>? customHeaders = null, Action<ProduceResult>? callback = null)
        => Produce(NullKafkaMessageKey.Value, value, tenantId, actionType, customHeaders, callback);

    /// <summary>
    /// The result reaches the caller only through callback. When callback is null, a failure here
    /// is only logged.
    /// </summary>
    public void Produce<TKey, TValue>(TKey key, TValue value, string tenantId, string? actionType = null, IList<Header>? customHeaders = null, Action<ProduceResult>? callback = null)
    {
        try
        {
            var typeOfMessage = typeof(TValue).FullName ?? typeof(TValue).Name;
            var message = CreateMessage(key, value, tenantId, actionType, customHeaders, typeOfMessage);
            Produce(message, typeOfMessage, callback);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "BravaTiaKafkaProducer::Produce. Error producing message with value of type {Type} to topic {TopicName}; ProducerIdentifier {ProducerIdentifier}", typeof(TValue).FullName, TopicName, Identifier);
            var result = new ProduceResult()
            {
                Result = Abstractions.Enums.Result.Failure,
                RawResult = null
            };
            // When building or queuing the message fails, the callback still runs with
            // Failure, so a caller waiting on it is not left hanging.
            callback?.Invoke(result);
        }
    }
}

public static class Extensions
{
    /// <summary>
    /// Uses the same lookup as the batch version. Duplicate identifiers make SingleOrDefault throw
    /// InvalidOperationException, and a missing identifier throws BravaTiaKafkaProducerException.
    /// </summary>
    public static IBravaTiaKafkaProducer GetByIdentifier(this IEnumerable<IBravaTiaKafkaProducer> producers, string identifier)
    {
        var producer = producers.SingleOrDefault(singletons => singletons.Identifier == identifier);
        if (producer is null)
        {
            throw new BravaTia.Infrastructure.Messaging.Abstractions.Models.Exceptions.BravaTiaKafkaProducerException(
                $"No producer with identifier {identifier} was found. Check that configuration is present in appsettings, and it was properly registered with AddKafkaProducer method.");
        }
        return producer;
    }
}
