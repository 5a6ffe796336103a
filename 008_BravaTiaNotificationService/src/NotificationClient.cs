/*
 * Publishes notification requests to a Kafka topic. Each public method wraps its request in a
 * NotificationRequestsDto tagged with the matching request type, then hands it to
 * SendNotificationAsync. That helper builds a producer from the stored config, serializes the
 * envelope to UTF-8 JSON and produces it without a key. Failures come back through
 * NotificationResponse.ErrorMessage instead of as exceptions, and an empty message means the
 * broker reported the record as persisted.
 */
using Confluent.Kafka;
using BravaTia.NotificationService.Classes;
using BravaTia.NotificationService.Interfaces;
using BravaTia.NotificationService.Responses;
using System;
using System.Text.Json;
using System.Threading.Tasks;

namespace BravaTia.NotificationService
{
    public class NotificationClient : INotificationClient
    {
        private readonly string _topicName;
        private readonly ProducerConfig _producerConfig;

        /// <summary>
        /// Only stores the config and topic; no producer exists until a send is made.
        /// </summary>
        public NotificationClient(ProducerConfig config, string topic)
        {
            _topicName = topic;
            _producerConfig = config;
        }

        public virtual async Task<NotificationResponse> SendMessageAsync(NotificationMessageRequest message)
        {
            var model = new NotificationRequestsDto
            {
                RequestType = Enums.NotificationRequestType.SendMessageAsync,
                OneNotification = message
            };

            return await SendNotificationAsync(_topicName, model);
        }

        public virtual async Task<NotificationResponse> SendBulkMessageAsync(NotificationMessagesBulkRequest message)
        {
            var model = new NotificationRequestsDto
            {
                RequestType = Enums.NotificationRequestType.SendMessagesBulkAsync,
                BulkNotification = message
            };

            return await SendNotificationAsync(_topicName, model);
        }

        public virtual async Task<NotificationResponse> SendBatchMessageAsync(NotificationMessagesBatchRequest message)
        {
            var model = new NotificationRequestsDto
            {
                RequestType = Enums.NotificationRequestType.SendMessageBatchAsync,
                BatchNotification = message
            };

            return await SendNotificationAsync(_topicName, model);
        }

        /// <summary>
        /// Generic over the envelope, though every caller passes a NotificationRequestsDto; a new
        /// producer is built and disposed on each call.
        /// </summary>
        private async Task<NotificationResponse> SendNotificationAsync<T>(string topicName, T model)
        {
            var response = new NotificationResponse();
            try
            {
                // A Null key lets Kafka's partitioner choose the partition; the producer is
                // disposed when the method exits, after delivery has been awaited.
                using var producer = new ProducerBuilder<Null, byte[]>(_producerConfig).Build();
                var objSerialized = JsonSerializer.SerializeToUtf8Bytes(model);

                try
                {
                    // The await ends only when the delivery report arrives, so Status reflects the
                    // broker's acknowledgement.
                    var deliveryResult = await producer.ProduceAsync(topicName, new Message<Null, byte[]>() { Value = objSerialized });

                    // NotPersisted or PossiblyPersisted becomes an error; on Persisted the
                    // response stays empty and HasError is false.
                    if (deliveryResult.Status != PersistenceStatus.Persisted)
                    {
                        response.ErrorMessage = $"Notification wasn't accepted by all brokers. Delivery status: {deliveryResult.Status}";
                    }
                }
                catch (ProduceException<Null, byte[]> e)
                {
                    // Kafka refused or failed delivery; the Kafka error code is included in the
                    // message.
                    response.ErrorMessage = $"Failed to produce notification for the topic {topicName}, Code: [{e.Error.Code}], Exception: {e.Message}";
                }
            }
            catch (Exception e)
            {
                // Catches anything else, such as an invalid config at Build or a serialization
                // failure, so callers still get a response rather than an exception.
                response.ErrorMessage = $"NotificationProduce error for topic {topicName}, Exception: " + e.Message;
            }
            return response;
        }
    }
}
