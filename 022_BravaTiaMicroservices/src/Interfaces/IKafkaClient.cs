/*
 * Declares a Kafka client that publishes a model to a named topic for a tenant with an optional
 * action type, consumes one or several topics until the token is cancelled, and creates topics.
 */
using Confluent.Kafka;
using BravaTia.Microservices.Responses;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace BravaTia.Microservices.Interfaces
{
    public interface IKafkaClient
    {
        Task<BaseResponse> SendDataAsync<T>(string topicName, T model, string tenantId, string actionType = null);
        Task StartConsume(CancellationToken stoppingToken, string topicName);
        Task StartConsume(CancellationToken stoppingToken, IEnumerable<string> topics);
        Task CreateTopic(string topicName, short replicationFactor = 2);
    }
}
