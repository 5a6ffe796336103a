/*
 * Base for producers bound to one topic. It builds a single Confluent producer from the settings
 * and offers an awaited send (ProduceAsync), a callback-based send (Produce), and CreateMessage,
 * which serializes the key and value and adds the standard headers. Both send paths first start a
 * producer activity and write its trace context and baggage into the message headers. They then
 * turn the outcome into a ProduceResult instead of letting exceptions escape. Topic name and
 * identifier are fixed at construction, so every send from an instance goes to the same topic.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Confluent.Kafka;
using Microsoft.Extensions.Logging;
using BravaTia.Infrastructure.Messaging.Abstractions.Enums;
using BravaTia.Infrastructure.Messaging.Abstractions.Models;
using BravaTia.Infrastructure.Messaging.Extensions;
using OpenTelemetry.Context.Propagation;

namespace BravaTia.Infrastructure.Messaging.Produce
{
    public abstract class BravaTiaKafkaProducerBase
    {
        /// <summary>
        /// Built once in the constructor and shared by every send from this instance.
        /// </summary>
        protected readonly IProducer<string, string> KafkaProducer;
        protected readonly ILogger Logger;

        public string Identifier { get; }
        public string TopicName { get; }

        protected BravaTiaKafkaProducerBase(ProducerSettings settings, ILogger logger)
        {
            logger.LogDebug("BravaTiaKafkaProducer::Init. Initializing new kafka producer with identifier {Identifier} for topic {TopicName}. ProducerConfig: [{@ProducerConfig}]", settings.Identifier, settings.TopicName, settings.ProducerConfig.WithoutSecrets());
            Logger = logger;
            TopicName = settings.TopicName;
            Identifier = settings.Identifier;
            KafkaProducer = new ProducerBuilder<string, string>(settings.ProducerConfig).Build();
        }

        /// <summary>
        /// Awaits the delivery report: a Persisted status gives Success, and any other status gives
        /// Failure, logged at Error. Exceptions, including delivery failures the client reports by
        /// throwing, return Failure with a null RawResult instead of propagating.
        /// </summary>
        protected async Task<ProduceResult> ProduceAsync(Message<string, string> message, string typeOfValue, CancellationToken cancellationToken = default)
        {
            try
            {
                Logger.LogDebug("BravaTiaKafkaProducerBase::ProduceAsync. Publishing async message with value of type {Type} to topic {TopicName}; ProducerIdentifier {ProducerIdentifier}", typeOfValue, TopicName, Identifier);
                
                // The activity is disposed when this method returns, after the awaited delivery,
                // so its span covers the whole round trip.
                using var activity = PrepareTelemetryContext(message);
                var deliveryResult = await KafkaProducer.ProduceAsync(TopicName, message, cancellationToken);
                
                var result = new ProduceResult
                {
                    Result = deliveryResult.Status == PersistenceStatus.Persisted ? Result.Success : Result.Failure,
                    RawResult = deliveryResult
                };
                
                Logger.Log(result.Result is Result.Success ? LogLevel.Debug : LogLevel.Error, "BravaTiaKafkaProducerBase::ProduceAsync. Result: {Result} [Status: {Status} offset: {Offset} timestamp: {@TimeStamp}]; ProducerIdentifier {ProducerIdentifier}", result.Result, deliveryResult.Status, deliveryResult.Offset.Value, deliveryResult.Timestamp, Identifier);
                
                return result;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "BravaTiaKafkaProducerBase::ProduceAsync. Error producing message with value of type {Type} to topic {TopicName}; ProducerIdentifier {ProducerIdentifier}", typeOfValue, TopicName, Identifier);
                
                return new ProduceResult
                {
                    Result = Result.Failure,
                    RawResult = null
                };
            }
        }

        /// <summary>
        /// Queues the message and returns at once; the outcome reaches callback later through
        /// HandleDelivery. If queuing itself throws, callback receives Failure with a null
        /// RawResult right here, so queuing failures and delivery reports both reach it.
        /// </summary>
        protected void Produce(Message<string, string> message, string typeOfValue, Action<ProduceResult>? callback = null)
        {
            try
            {
                Logger.LogDebug("BravaTiaKafkaProducerBase::Produce. Publishing message with value of type {Type} to topic {TopicName}; ProducerIdentifier {ProducerIdentifier}", typeOfValue, TopicName, Identifier);

                // Disposed as soon as the message is queued, so this span ends before delivery.
                using var activity = PrepareTelemetryContext(message);
                KafkaProducer.Produce(TopicName, message,
                    deliveryReport => deliveryReport.HandleDelivery(callback));
            }       
            catch(Exception ex)
            {
                Logger.LogError(ex, "BravaTiaKafkaProducerBase::Produce. Error producing message with value of type {Type} to topic {TopicName}; ProducerIdentifier {ProducerIdentifier}", typeOfValue, TopicName, Identifier);

                callback?.Invoke(new ProduceResult
                {
                    Result = Result.Failure,
                    RawResult = null
                });
            }
        }
        
        /// <summary>
        /// A NullKafkaMessageKey key produces a message with no key, and other keys go through
        /// GetSerializedKey. Serialization errors from the helper are not caught here and reach the
        /// caller before anything is sent.
        /// </summary>
        protected static Message<string, string> CreateMessage<TKey, TValue>(TKey key, TValue value, string tenantId, string actionType, IList<Header> customHeaders, string typeOfMessage)
        {
            var message = new Message<string, string>
            {
                Key = key is NullKafkaMessageKey ? null! : BravaTiaKafkaProducerHelper.GetSerializedKey(key),
                Value = BravaTiaKafkaProducerHelper.GetSerializedMessage(value)
            };
            
            message.AddJalderenMetadata(typeOfMessage, actionType, tenantId, customHeaders);
            return message;
        }
        
        #region Telemetry Related
        
        /// <summary>
        /// Starts the producer span and injects its context, or the ambient activity's context when
        /// no span was created, together with the current baggage. With neither, the default
        /// context is passed. The caller owns and disposes the returned activity.
        /// </summary>
        private Activity? PrepareTelemetryContext(Message<string, string> message)
        {
            var activityName = TopicName + " publish";
            var activity = Context.ActivitySource.StartActivity(activityName, ActivityKind.Producer);
            ActivityContext contextToInject = default;
            if (activity != null)
            {
                contextToInject = activity.Context;
            }
            else if (Activity.Current != null)
            {
                contextToInject = Activity.Current.Context;
            }

            OpenTelemetry.Context.Propagation.Propagators.DefaultTextMapPropagator.Inject(new PropagationContext(contextToInject, OpenTelemetry.Baggage.Current), message, InjectTraceContextIntoMessage);

            //Following semantic conventions for messaging https://github.com/open-telemetry/semantic-conventions/blob/main/docs/messaging/messaging-spans.md
            activity?.SetTag("messaging.system", "kafka");
            activity?.SetTag("messaging.destination_kind", "queue");
            activity?.SetTag("messaging.destination", TopicName);
            activity?.SetTag("messaging.kafka.message.key", message.Key);

            return activity;
        }

        /// <summary>
        /// Setter for the propagator. Failures are logged and not rethrown, so a tracing problem
        /// here does not stop the send.
        /// </summary>
        private void InjectTraceContextIntoMessage(Message<string, string> message, string key, string value)
        {
            try
            {
                message.Headers ??= [];
                message.Headers.Add(key, Encoding.UTF8.GetBytes(value));
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Failed to inject trace context; ProducerIdentifier: {ProducerIdentifier}", Identifier);
            }
        }

        #endregion
    }
}
