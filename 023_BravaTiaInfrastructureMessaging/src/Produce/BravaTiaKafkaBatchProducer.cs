/*
 * Sends a collection of messages to Kafka inside one producer transaction, so they are committed
 * or aborted together. The constructor initializes transactions before any batch can run. Each
 * keyed ProduceAsync call takes a one-slot semaphore, begins a transaction, builds and sends each
 * message through the base class's CreateMessage and ProduceAsync, then commits. The keyless
 * overload gives every message NullKafkaMessageKey.Value as its key and delegates to the keyed
 * one. A companion extension picks one registered batch producer by its identifier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Confluent.Kafka;
using Microsoft.Extensions.Logging;
using BravaTia.Infrastructure.Messaging.Abstractions.Models;
using BravaTia.Infrastructure.Messaging.Abstractions.Produce;

namespace BravaTia.Infrastructure.Messaging.Produce;

public class BravaTiaKafkaBatchProducer
    : BravaTiaKafkaProducerBase, IBravaTiaKafkaBatchProducer
{
    // A producer holds one transaction at a time, so concurrent batches through the shared
    // singleton wait for each other.
    private readonly SemaphoreSlim _transactionLock = new(1, 1);

    /// <summary>
    /// Transactions are initialized here, so if initialization fails the constructor throws instead
    /// of returning a producer.
    /// </summary>
    public BravaTiaKafkaBatchProducer(ProducerSettings settings, ILogger<BravaTiaKafkaBatchProducer> logger)
        : base(settings, logger)
    {
        InitializeTransactions(settings);
    }

    public async Task<ProduceResult> ProduceAsync<TValue>(
        ICollection<ProducerBatchMessage<TValue>> messages,
        string tenantId,
        string? actionType = null,
        CancellationToken cancellationToken = default)
    {
        // ToArray runs the mapping once, so the keyed overload gets a fixed collection whose Count
        // matches the messages it sends; values and CustomHeaders are passed through unchanged.
        return await ProduceAsync(
            messages.Select(m => new ProducerBatchMessage<NullKafkaMessageKey, TValue>
            {
                Key = NullKafkaMessageKey.Value,
                Value = m.Value,
                CustomHeaders = m.CustomHeaders
            }).ToArray(),
            tenantId,
            actionType,
            cancellationToken
        );
    }

    /// <summary>
    /// Failures never throw; any exception aborts the transaction and yields Failure.
    /// </summary>
    public async Task<ProduceResult> ProduceAsync<TKey, TValue>(
        ICollection<ProducerBatchMessage<TKey, TValue>> messages,
        string tenantId,
        string? actionType = null,
        CancellationToken cancellationToken = default)
    {
        Logger.LogDebug("BravaTiaKafkaBatchProducer::ProduceAsync. Starting transaction for batch of {TotalMessages} messages. ProducerIdentifier: {ProducerIdentifier}.",
            messages.Count, Identifier);

        // Waiting happens before the try, so the finally releases only a slot that this call
        // actually holds.
        await _transactionLock.WaitAsync(cancellationToken);
        try
        {
            // Begin transaction
            KafkaProducer.BeginTransaction();

            // Produce all messages within transaction
            foreach (var message in messages)
            {
                // FullName can be null for some types, such as generic parameters, so Name is the
                // fallback; the same string goes to both CreateMessage and the base ProduceAsync.
                var typeOfMessage = typeof(TValue).FullName ?? typeof(TValue).Name;
                var batchMessage = CreateMessage(
                    message.Key,
                    message.Value,
                    tenantId,
                    actionType,
                    message.CustomHeaders,
                    typeOfMessage
                );

                // Each send is awaited before the next message is built, so messages enter the
                // transaction in collection order, and any thrown exception stops the loop before
                // the commit.
                await ProduceAsync(batchMessage, typeOfMessage, cancellationToken);
            }

            // Commit transaction
            KafkaProducer.CommitTransaction();

            Logger.LogDebug("BravaTiaKafkaBatchProducer::ProduceAsync. Transaction COMMITTED. Messages: {MessageCount}. ProducerIdentifier: {ProducerIdentifier}.",
                messages.Count, Identifier);

            // RawResult is left null, so per-message delivery details are not returned to the
            // caller.
            return new ProduceResult
            {
                Result = Abstractions.Enums.Result.Success,
                RawResult = null
            };
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "BravaTiaKafkaBatchProducer::ProduceAsync. Transaction ABORTED due to error. ProducerIdentifier: {ProducerIdentifier}.", Identifier);

            // A failed abort is only logged, so the caller still receives Failure rather
            // than the abort error.
            try
            {
                KafkaProducer.AbortTransaction();
            }
            catch (Exception abortEx)
            {
                Logger.LogError(abortEx, "BravaTiaKafkaBatchProducer::ProduceAsync. Failed to abort transaction. ProducerIdentifier: {ProducerIdentifier}.", Identifier);
            }

            return new ProduceResult
            {
                Result = Abstractions.Enums.Result.Failure,
                RawResult = null
            };
        }
        finally
        {
            // Runs on success and failure alike, so one failed batch never blocks later batches on
            // the lock.
            _transactionLock.Release();
        }
    }

    /// <summary>
    /// Must finish before BeginTransaction can be used. The timeout comes from
    /// TransactionInitTimeoutInSeconds, e.g. 30 gives a 30-second wait. Errors are logged with the
    /// transactional id and rethrown, which makes construction fail.
    /// </summary>
    private void InitializeTransactions(ProducerSettings producerSettings)
    {
        try
        {
            Logger.LogDebug("BravaTiaKafkaBatchProducer::Init. Initializing transactions. TransactionalId: {TransactionalId}. ProducerIdentifier: {ProducerIdentifier}.",
                producerSettings.ProducerConfig.TransactionalId, producerSettings.Identifier);

            KafkaProducer.InitTransactions(TimeSpan.FromSeconds(producerSettings.TransactionInitTimeoutInSeconds));

            Logger.LogDebug("BravaTiaKafkaBatchProducer::Init. Transactions initialized successfully. TransactionalId: {TransactionalId}. ProducerIdentifier: {ProducerIdentifier}.",
                producerSettings.ProducerConfig.TransactionalId, producerSettings.Identifier);
        }
        catch (Exception e)
        {
            Logger.LogError(e, "BravaTiaKafkaBatchProducer::Init. Failed to initialize transactions. TransactionalId: {TransactionalId}. ProducerIdentifier: {ProducerIdentifier}.",
                producerSettings.ProducerConfig.TransactionalId, producerSettings.Identifier);
            throw;
        }
    }
}

public static class BravaTiaKafkaBatchProducerExtensions
{
    /// <summary>
    /// Looks up a batch producer by Identifier among all registered ones. SingleOrDefault throws
    /// InvalidOperationException if two producers share the identifier. If none matches, a
    /// BravaTiaKafkaProducerException names the identifier.
    /// </summary>
    public static IBravaTiaKafkaBatchProducer GetByIdentifier(this IEnumerable<IBravaTiaKafkaBatchProducer> producers, string identifier)
    {
        var producer = producers.SingleOrDefault(singletons => singletons.Identifier == identifier);
        if (producer is null)
        {
            throw new BravaTia.Infrastructure.Messaging.Abstractions.Models.Exceptions.BravaTiaKafkaProducerException(
                $"No batch producer with identifier {identifier} was found. Check that configuration is present in appsettings, and it was properly registered with AddBravaTiaKafkaBatchProducer method.");
        }
        return producer;
    }
}
