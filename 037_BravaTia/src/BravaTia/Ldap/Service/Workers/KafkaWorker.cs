/*
 * Creates and deletes Kafka topics and publishes JSON messages, building a fresh admin client or
 * producer for every call. Both read broker settings through KafkaUtils and decrypt the SASL
 * credentials on each build. The topic calls look up metadata first and act only when the topic's
 * presence calls for it, logging create or delete failures instead of throwing. Publishing writes
 * to the partition whose number is the request type, and any failure is returned inside a
 * BaseResponse instead of escaping.
 */
using Confluent.Kafka;
using Confluent.Kafka.Admin;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Response;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Service.Workers
{
    public class KafkaWorker : BaseWorker, IKafkaWorker
    {
        public KafkaWorker(ILogger<KafkaWorker> logger, ILdapServiceAppConfig appConfig) : base(logger, appConfig)
        {
        }

        /// <summary>
        /// Creating a topic that already exists is a no-op; the metadata lookup runs first.
        /// </summary>
        public async Task CreateTopic(string topicName)
        {
            AdminClientConfig adminConfig = GetAdminConfig();

            using (var adminClient = new AdminClientBuilder(adminConfig).Build())
            {
                try
                {
                    // Waits up to 20 seconds for metadata. A failure here is not a
                    // CreateTopicsException, so it propagates to the caller.
                    bool isExist = adminClient.GetMetadata(topicName, TimeSpan.FromSeconds(20)).Topics.Any(t => t.Topic == topicName);

                    if (!isExist)
                    {
                        // Only the name and replication factor are set; no partition count is
                        // given here.
                        await adminClient.CreateTopicsAsync(new TopicSpecification[] {
                            new TopicSpecification { Name = topicName, ReplicationFactor = 1 }
                        });
                    }
                }
                catch (CreateTopicsException e)
                {
                    // Only one topic is requested, so its result is the first entry.
                    Logger.LogError("KafkaWorker | An error occured creating topic " + e.Results[0].Topic + ": " + e.Results[0].Error.Reason);
                }
            }
        }

        /// <summary>
        /// Deletion is attempted only when the metadata shows that the topic exists.
        /// </summary>
        public async Task DeleteTopic(string topicName)
        {
            AdminClientConfig adminConfig = GetAdminConfig();

            using (var adminClient = new AdminClientBuilder(adminConfig).Build())
            {
                try
                {
                    bool isExist = adminClient.GetMetadata(topicName, TimeSpan.FromSeconds(20)).Topics.Any(t => t.Topic == topicName);

                    if (isExist)
                    {
                        await adminClient.DeleteTopicsAsync(new List<string> { topicName });
                    }
                }
                catch (DeleteTopicsException e)
                {
                    Logger.LogError("KafkaWorker | An error occured deleting topic " + e.Results[0].Topic + ": " + e.Results[0].Error.Reason);
                }
            }
        }

        /// <summary>
        /// requestType selects the partition directly; for example, requestType 2 writes to
        /// partition 2, so the topic must already have that partition.
        /// </summary>
        public async Task<BaseResponse> SendDataToBroker<T>(string topicName, T obj, int requestType)
        {
            var response = new BaseResponse();

            try
            {
                ProducerConfig pConfig = GetProducerConfig();

                using (var producer = new ProducerBuilder<Null, byte[]>(pConfig)
                    .SetErrorHandler((_, e) => Logger.LogError("KafkaWorker | ProducerBuilder error " + e.Reason))
                    .Build())
                {
                    // Null options give System.Text.Json defaults, so property names keep their
                    // declared casing.
                    byte[] serializedObj = System.Text.Json.JsonSerializer.SerializeToUtf8Bytes(obj, (JsonSerializerOptions)null);

                    var partition = new TopicPartition(topicName, new Partition(requestType));

                    try
                    {
                        // Awaits the delivery report; with no key (Null), placement depends only
                        // on the explicit partition.
                        var dr = await producer.ProduceAsync(partition, new Message<Null, byte[]>() { Value = serializedObj });

                        // Other statuses are not logged, yet the response still counts as
                        // successful.
                        if (dr.Status == PersistenceStatus.Persisted)
                        {
                            Logger.LogInformation($"KafkaWorker | Produced a message to the topic '{dr.Topic}' on partition '{dr.Partition}'");
                        }
                    }
                    catch (ProduceException<Null, byte[]> ex)
                    {
                        Logger.LogError($"KafkaMessageProduce | Failed to deliver message for topic {topicName}, Code: [{ex.Error.Code}]");
                        // Rethrown so that the outer catch records the error in the response.
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                // WriteErrorResponse fills the BaseResponse that the caller receives instead of an
                // exception.
                WriteErrorResponse(response, ex, "KafkaBroker::SendDataToBroker error for topic " + topicName);
                Logger.LogError(ex, "KafkaWorker | SendDataToBroker error for topic " + topicName);
            }

            return response;
        }

        /// <summary>
        /// SCRAM-SHA-256 over SASL without TLS; credentials are stored encrypted in the Kafka
        /// configuration and decrypted on every build.
        /// </summary>
        private ProducerConfig GetProducerConfig()
        {
            KafkaConfigApp appCfg = KafkaUtils.GetKafkaConfig(AppConfig.KafkaConfigs);
            var producerConfig = new ProducerConfig
            {
                BootstrapServers = appCfg.Brokers,
                SecurityProtocol = SecurityProtocol.SaslPlaintext,
                SaslMechanism = SaslMechanism.ScramSha256,
                SaslUsername = Encryptor.SafeDecrypt(appCfg.SaslUsername),
                SaslPassword = Encryptor.SafeDecrypt(appCfg.SaslPassword),
                MessageTimeoutMs = appCfg.MessageTimeoutMs,
                EnableDeliveryReports = appCfg.EnableDeliveryReports,
                MessageMaxBytes = appCfg.MessageMaxBytes
            };
            return producerConfig;
        }

        /// <summary>
        /// Uses the same brokers and SASL settings as the producer, without the message-size and
        /// delivery settings.
        /// </summary>
        private AdminClientConfig GetAdminConfig()
        {
            KafkaConfigApp appCfg = KafkaUtils.GetKafkaConfig(AppConfig.KafkaConfigs);

            return new AdminClientConfig
            {
                BootstrapServers = appCfg.Brokers,
                SecurityProtocol = SecurityProtocol.SaslPlaintext,
                SaslMechanism = SaslMechanism.ScramSha256,
                SaslUsername = Encryptor.SafeDecrypt(appCfg.SaslUsername),
                SaslPassword = Encryptor.SafeDecrypt(appCfg.SaslPassword)
            };
        }
    }
}
