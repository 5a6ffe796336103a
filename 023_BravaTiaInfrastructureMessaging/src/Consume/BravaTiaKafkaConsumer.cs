/*
 * Runs a Kafka consume loop that hands each message to a caller-supplied handler after checking
 * the tenant's license and restoring the trace context carried in the message headers.
 * StartConsumingMessagesAsync is the entry point: it runs PollForMessagesAsync when the settings
 * enable the consumer and returns a completed task otherwise. Each message goes through metadata
 * extraction, the license check, trace extraction and the handler. Its offset is then committed,
 * sought back or left to auto-commit, depending on the configuration and the message's action
 * type. The loop runs until the token is cancelled, and the client is disposed when it ends.
 */
using System.Diagnostics;
using Confluent.Kafka;
using Microsoft.Extensions.Logging;
using BravaTia.Infrastructure.Messaging.Abstractions.Consume;
using BravaTia.Infrastructure.Messaging.Abstractions.Models;
using BravaTia.Infrastructure.Messaging.Extensions;
using BravaTia.Infrastructure.Telemetry;
using OpenTelemetry.Context.Propagation;
using Serilog;
using Serilog.Context;

namespace BravaTia.Infrastructure.Messaging.Consume
{
    public class BravaTiaKafkaConsumer : IBravaTiaKafkaConsumer
    {
        private readonly ConsumerSettings _consumerSettings;
        private readonly ILogger<BravaTiaKafkaConsumer> _logger;
        private readonly ILicenseValidationStrategy _licenseValidationStrategy;

        /// <summary>
        /// When a message's action type equals this value, its offset is committed before the
        /// handler runs, so a handler failure does not cause redelivery.
        /// </summary>
        public const string ImmediateCommitAction = "IMMEDIATE_COMMIT_ACTION";
        
        public BravaTiaKafkaConsumer(ConsumerSettings consumerSettings, ILogger<BravaTiaKafkaConsumer> logger, 
            ILicenseValidationStrategy licenseValidationStrategy)
        {
            var config = consumerSettings.ConsumerConfig;

            // This only logs. A disabled consumer is still constructed, and
            // StartConsumingMessagesAsync checks IsEnabled again later to skip polling.
            if (consumerSettings.IsEnabled)
                logger.LogInformation(
                    "BravaTiaKafkaConsumer::Init. Initializing new kafka consumer with identifier {Identifier} for topics {@TopicNames}. Consumer: [{@ConsumerConfig}].",
                    consumerSettings.Identifier, consumerSettings.TopicNames, config.WithoutSecrets());
            else
                logger.LogWarning(
                    "BravaTiaKafkaConsumer::Init. Kafka consumer with identifier {Identifier} for topics {@TopicNames} is disabled and will not consume any messages. Consumer: [{@ConsumerConfig}].",
                    consumerSettings.Identifier, consumerSettings.TopicNames, config.WithoutSecrets());

            Identifier = consumerSettings.Identifier;
            TopicNames = consumerSettings.TopicNames;
            _consumerSettings = consumerSettings;
            _logger = logger;
            _licenseValidationStrategy = licenseValidationStrategy;
        }

        public string Identifier { get; }
        public IEnumerable<string> TopicNames { get; }

        public Task StartConsumingMessagesAsync(Func<ConsumeResult<string, string>, BravaTiaMessageMetadata, Task> handlerFunction, CancellationToken cancellationToken)
        {
            return _consumerSettings.IsEnabled ? PollForMessagesAsync(handlerFunction, cancellationToken) : Task.CompletedTask;
        }
        
        private async Task PollForMessagesAsync(Func<ConsumeResult<string, string>, BravaTiaMessageMetadata, Task> handlerFunction, CancellationToken cancellationToken)
        {
            // A null EnableAutoCommit counts as not configured, so the loop commits offsets
            // itself; only an explicit true leaves committing to the client.
            var autoCommitConfigured = _consumerSettings.ConsumerConfig.EnableAutoCommit.HasValue && _consumerSettings.ConsumerConfig.EnableAutoCommit.Value;
            
            var consumer = new ConsumerBuilder<string, string>(_consumerSettings.ConsumerConfig)
                .SetErrorHandler((_, e) => _logger.LogError("BravaTiaKafkaConsumer::ReadMessagesAsync. Topic names={@TopicNames}. | {ExceptionReason} | ConsumerIdentifier: {ConsumerIdentifier}", TopicNames, e.Reason, Identifier))
                .Build();
            try
            {
                consumer.Subscribe(TopicNames);

                while (!cancellationToken.IsCancellationRequested)
                {
                    try
                    {
                        // Consume blocks until a message arrives or the token is cancelled.
                        // Cancellation surfaces as an exception that the outer catch logs, after
                        // which the while condition ends the loop.
                        var consumeResult = consumer.Consume(cancellationToken);
                        // This is read before the end-of-partition check because
                        // GetBravaTiaMetadata returns all-null metadata instead of throwing when
                        // the result has no usable headers.
                        var metadata = consumeResult.GetBravaTiaMetadata();
                        
                        if (consumeResult.IsPartitionEOF)
                        {
                            _logger.LogDebug("BravaTiaKafkaConsumer::ReadMessagesAsync. Reached end of {Topic} topic. Partition: {Partition}, offset: {Offset} | ConsumerIdentifier: {ConsumerIdentifier}",
                                consumeResult.Topic, consumeResult.Partition, consumeResult.Offset, Identifier);
                            continue;
                        }
                        
                        // A missing tenant id throws here, so the outer catch logs it and the
                        // message never reaches the handler. An invalid license skips the message
                        // the same way, and with manual commit its offset is only covered once a
                        // later message on that partition is committed.
                        var (isValidLicense, licenseValidationMessage) = await _licenseValidationStrategy.IsValidLicenseAsync(_consumerSettings.RequiredLicenseManagerFeatureNames, metadata.TenantId ?? throw new Exception("Tenant id not found in metadata, unable to validate license"), consumeResult.Topic);
                        if (!isValidLicense)
                        {
                            _logger.LogDebug("BravaTiaKafkaConsumer::ReadMessagesAsync. Message with offset {Offset} consumed from topic {Topic} ignored because of invalid license for tenant. Message: {LicenseValidationMessage} | ConsumerIdentifier: {ConsumerIdentifier}",
                                consumeResult.Offset, consumeResult.Topic, licenseValidationMessage, Identifier);
                            continue;
                        }
                        
                        // Rebuilds the sender's trace context and baggage from the headers through
                        // ExtractTraceContextFromMessage. With no trace headers, the new activity
                        // starts without a remote parent.
                        var parentContext = OpenTelemetry.Context.Propagation.Propagators.DefaultTextMapPropagator.Extract(
                            default,
                            consumeResult.Message,
                            ExtractTraceContextFromMessage);
                        OpenTelemetry.Baggage.Current = parentContext.Baggage;

                        // Topics ["orders", "payments"] give the name "orders,payments consume",
                        // whichever topic the message came from.
                        var activityName = string.Join(',', TopicNames) + " consume";
                        using var activity = Context.ActivitySource.StartActivity(activityName, ActivityKind.Consumer, parentContext.ActivityContext);
                        // Records the current activity's context so the handler receives it with
                        // the metadata; a null result becomes an empty dictionary.
                        metadata.SerializedTraceContext = ContextPropagatorHelper.SerializeCurrentActivityContext() ?? new Dictionary<string, string>();
                        
                        _logger.LogDebug("BravaTiaKafkaConsumer::ReadMessagesAsync. Received message with offset {Offset} on topic {Topic}: Partition {Partition}. Metadata from header: {@HeaderMetadata} | ConsumerIdentifier: {ConsumerIdentifier}",
                            consumeResult.Offset, consumeResult.Topic, consumeResult.TopicPartition.Partition, metadata, Identifier);

                        // Serilog events written while the handler runs carry the tenant id as a
                        // property.
                        using (Serilog.Context.LogContext.PushProperty("TenantId", metadata.TenantId))
                        {
                            try
                            {
                                // Committing first gives at-most-once handling: the catch below
                                // does not seek back for this action type.
                                if (metadata.ActionType == ImmediateCommitAction)
                                    consumer.Commit(consumeResult);

                                await handlerFunction.Invoke(consumeResult, metadata);

                                _logger.LogDebug("BravaTiaKafkaConsumer::ReadMessagesAsync. Message with offset {Offset} on topic {Topic}, partition {Partition} processed successfully | ConsumerIdentifier: {ConsumerIdentifier}",
                                    consumeResult.Offset, consumeResult.Topic, consumeResult.TopicPartition.Partition, Identifier);

                                // Committing after success gives at-least-once handling.
                                // Commit(ConsumeResult) stores offset plus one, so the consumer
                                // resumes after this message.
                                if (!autoCommitConfigured && metadata.ActionType != ImmediateCommitAction)
                                    consumer.Commit(consumeResult);
                            }
                            catch (Exception ex)
                            {
                                // Seeking to the failed message's own offset makes the next
                                // Consume return it again, so a handler that keeps failing holds
                                // that partition at this offset. With auto-commit or the
                                // immediate-commit action, the failure is only logged and
                                // consumption moves on.
                                if (!autoCommitConfigured && metadata.ActionType != ImmediateCommitAction)
                                    consumer.Seek(consumeResult.TopicPartitionOffset);
                                _logger.LogError(ex, 
                                    "BravaTiaKafkaConsumer::ReadMessagesAsync error. Processing of message with offset {Offset} on topic {Topic}, partition {Partition} has failed. Exception occurred in handler function | ConsumerIdentifier: {ConsumerIdentifier}. EnableAutoCommit: {EnableAutoCommit}",
                                    consumeResult.Offset, consumeResult.Topic, consumeResult.TopicPartition.Partition, Identifier, autoCommitConfigured);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Catches failures outside the handler, such as cancellation, a missing
                        // tenant id, or errors from license and tracing, so one bad message does
                        // not end the loop.
                        _logger.LogError(ex, "BravaTiaKafkaConsumer::ReadMessagesAsync error. Topic names={@TopicNames} | ConsumerIdentifier: {ConsumerIdentifier}",
                            TopicNames, Identifier);
                    }
                }

                _logger.LogInformation("BravaTiaKafkaConsumer::ReadMessagesAsync. Cancellation requested for CancellationToken. Stopping to poll messages for: Topic names={@TopicNames} | ConsumerIdentifier: {ConsumerIdentifier}",
                    TopicNames, Identifier);
            }
            finally
            {
                consumer?.Dispose();
            }
        }

        /// <summary>
        /// Getter passed to the propagator. It returns the first header with the requested key,
        /// decoded as UTF-8, or an empty sequence when the header is absent or reading fails, for
        /// example when the message has no header collection.
        /// </summary>
        private IEnumerable<string> ExtractTraceContextFromMessage<TKey, TValue>(Message<TKey, TValue> message, string key)
        {
            try
            {
                var header = message.Headers.FirstOrDefault(x => x.Key == key);
                if (header != null)
                {
                    return [System.Text.Encoding.UTF8.GetString(header.GetValueBytes())];
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "BravaTiaKafkaConsumer::ExtractTraceContextFromMessage. Failed to extract trace context. | ConsumerIdentifier: {ConsumerIdentifier}",
                    Identifier);
            }

            return Enumerable.Empty<string>();
        }
    }
}
