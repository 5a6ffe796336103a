using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Confluent.Kafka;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Microservices;
using BravaTia.Microservices.Interfaces;

namespace BravaTia.Ldap.Service.BackgroundServices
{
    /// <summary>
    /// In SaaS mode, consumes one topic through KafkaClient and hands each message to the
    /// IRequestProcessorWorker registration of type TProcessor (both processors share that
    /// interface); on premise it does nothing.
    /// </summary>
    public abstract class KafkaConsumerService<TProcessor> : BackgroundService where TProcessor : IRequestProcessorWorker
    {
        private readonly ILogger _logger;
        private readonly IServiceScopeFactory _scopeFactory;
        protected readonly ILdapServiceAppConfig AppConfig;

        protected KafkaConsumerService(ILogger logger, ILdapServiceAppConfig appConfig, IServiceScopeFactory scopeFactory)
        {
            _logger = logger;
            AppConfig = appConfig;
            _scopeFactory = scopeFactory;
        }

        protected abstract string Topic { get; }

        protected abstract ConsumerConfig ConsumerConfig { get; }

        protected override Task ExecuteAsync(CancellationToken stoppingToken)
        {
            if (!AppConfig.SaasMode)
                return Task.CompletedTask;

            // Consume blocks its thread, so the loop runs off the host's start-up path.
            return Task.Run(async () =>
            {
                try
                {
                    using var scope = _scopeFactory.CreateScope();
                    var processor = scope.ServiceProvider.GetServices<IRequestProcessorWorker>().OfType<TProcessor>().First();
                    _logger.LogInformation($"{GetType().Name} starts consuming topic {Topic}");
                    await new KafkaClient(ConsumerConfig, processor, _logger).StartConsume(stoppingToken, Topic);
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception e)
                {
                    _logger.LogError(e, $"{GetType().Name} stopped consuming topic {Topic}");
                }
            }, stoppingToken);
        }
    }
}
