/*
 * Wraps Confluent.Kafka for a single role chosen by the constructor: a producer config enables
 * SendDataAsync, and a consumer config plus a worker enables StartConsume. The config for the
 * other role stays null. Each send builds and disposes its own producer. StartConsume loops until
 * cancelled and hands each raw message body to the worker, one message at a time. CreateTopic
 * takes its bootstrap servers from whichever config is present.
 */
using Confluent.Kafka;
using Confluent.Kafka.Admin;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using BravaTia.Microservices.Extensions;
using BravaTia.Microservices.Interfaces;
using BravaTia.Microservices.Responses;
using System.Text.Json;

namespace BravaTia.Microservices;

public class KafkaClient : IKafkaClient
{
    private readonly ProducerConfig _producerConfig;
    private readonly ConsumerConfig _consumerConfig;
    private readonly IRequestProcessorWorker _requestsProcessorWorker;
    private readonly ILogger _logger;

    public KafkaClient(ProducerConfig producerConfig, ILogger? logger = null)
    {
        _producerConfig = producerConfig;
        _logger = logger ?? NullLogger.Instance;
    }

    public KafkaClient(ConsumerConfig consumerConfig, IRequestProcessorWorker requestsProcessor, ILogger? logger = null)
    {
        _consumerConfig = consumerConfig;
        _requestsProcessorWorker = requestsProcessor;
        _logger = logger ?? NullLogger.Instance;
    }

    public async Task CreateTopic(string topicName, short replicationFactor = 2)
    {
        // The producer's servers win when both are set, but only one constructor runs, so just one
        // is ever present.
        var adminClientConfig = new AdminClientConfig { BootstrapServers = _producerConfig?.BootstrapServers ?? _consumerConfig?.BootstrapServers };

        using IAdminClient adminClient = new AdminClientBuilder(adminClientConfig).Build();
        try
        {
            await adminClient.CreateTopicsAsync(new List<TopicSpecification>
                                                {
                                                    new TopicSpecification
                                                        { Name = topicName, ReplicationFactor = replicationFactor }
                                                });
        }
        catch (CreateTopicsException e)
        {
            // Only one topic is requested, so only the first result is inspected. An existing
            // topic is logged as information, and any other failure is logged and not rethrown.
            if (e.Results[0].Error.Code == ErrorCode.TopicAlreadyExists)
                _logger.LogInformation(e.Results[0].Error.Reason ?? "");
            else
                _logger.LogError("An error occured creating topic " + e.Results[0].Topic + ": " + e.Results[0].Error.Reason);
        }
    }

    /// <summary>
    /// Returns a response whose ErrorMessage is set only when the message was not fully persisted;
    /// send failures throw instead.
    /// </summary>
    public async Task<BaseResponse> SendDataAsync<T>(string topicName, T model, string tenantId, string? actionType = null)
    {
        var response = new BaseResponse();
        try
        {
            using var producer = new ProducerBuilder<Null, byte[]>(_producerConfig)
                                 .SetErrorHandler((_, e) => _logger.LogError("ProducerBuilder error " + e.Reason))
                                 .Build();

            // The body is System.Text.Json UTF-8 bytes and the key is Null, so the producer's
            // partitioner chooses the partition.
            var objSerialized = JsonSerializer.SerializeToUtf8Bytes(model);
            try
            {
                var request = new Message<Null, byte[]>
                              {
                                  Value = objSerialized
                              };

                // The message-type header uses the compile-time T, not the runtime type of model.
                request.AddHeaders(tenantId, typeof(T).FullName ?? typeof(T).Name, actionType);

                var deliveryResult = await producer.ProduceAsync(topicName, request);

                _logger.LogInformation($"Produced a message to the topic '{deliveryResult.Topic}' on partition '{deliveryResult.Partition}. Delivery status: {deliveryResult.Status}'");

                // Both NotPersisted and PossiblyPersisted are reported, and the response then has
                // HasError true with its default BadRequest status.
                if (deliveryResult.Status != PersistenceStatus.Persisted)
                    _logger.LogError(response.ErrorMessage =
                                         $"Message wasn't accepted by all brokers. Delivery status: {deliveryResult.Status}");
            }
            catch (ProduceException<Null, byte[]> e)
            {
                _logger.LogError(e,
                    $"Failed to deliver message for topic {topicName}, Code: [{e.Error.Code}]");
                // Rethrown to the outer catch, which logs it a second time before rethrowing.
                throw;
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "SendDataToBroker error for topic " + topicName);
            throw;
        }

        return response;
    }

    public async Task StartConsume(CancellationToken stoppingToken, string topicName)
    {
        await StartConsume(stoppingToken, new[] { topicName });
    }

    public async Task StartConsume(CancellationToken stoppingToken, IEnumerable<string> topics)
    {
        try
        {
            using var consumer = new ConsumerBuilder<Ignore, byte[]>(_consumerConfig)
                                 .SetErrorHandler((_, e) => _logger.LogError(e.Reason))
                                 .Build();

            consumer.Subscribe(topics);

            while (!stoppingToken.IsCancellationRequested)
            {
                // Consume blocks until a message arrives or the token is cancelled; cancellation
                // throws OperationCanceledException, which the outer catch logs as an error and
                // rethrows.
                var consumeResult = consumer.Consume(stoppingToken);
                // EOF results only appear when EnablePartitionEof is set, and they carry no
                // message, so skipping them avoids reading a null Message.
                if (consumeResult.IsPartitionEOF)
                {
                    _logger.LogInformation(
                        $"Reached end of topic {consumeResult.Topic}, partition {consumeResult.Partition}, offset {consumeResult.Offset}.");
                    continue;
                }

                _logger.LogInformation($"Received message on topic {consumeResult.TopicPartitionOffset}: Partition {consumeResult.TopicPartition.Partition}");

                // Messages with a null value are skipped, and each one is awaited before the next
                // Consume.
                if (consumeResult.Message.Value != null)
                    await _requestsProcessorWorker.ProcessRequestAsync(consumeResult.Topic, consumeResult.Message.Value);
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "StartConsumer error.");
            throw;
        }
    }
}
