/*
 * Specialises the generic Kafka consumer base for one topic. It supplies only the topic name and
 * the consumer settings, each read from the app config on every access, and leaves the consuming
 * itself to the base class typed with ProductActivationRequestProcessorWorker.
 */
using Confluent.Kafka;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Service.Workers;

namespace BravaTia.Ldap.Service.BackgroundServices
{
    /// <summary>Consumes KafkaSettings:ProductActivationTopic (SaaS mode).</summary>
    public class ProductActivationService(ILogger<ProductActivationService> logger, ILdapServiceAppConfig appConfig, IServiceScopeFactory scopeFactory)
        : KafkaConsumerService<ProductActivationRequestProcessorWorker>(logger, appConfig, scopeFactory)
    {
        protected override string Topic => AppConfig.ProductActivationTopic;

        protected override ConsumerConfig ConsumerConfig => AppConfig.ProductActivationConsumerConfig;
    }
}
