/*
 * Registers Kafka producers, batch producers and consumers as singletons in dependency injection,
 * using configuration sections. Settings are bound from the section, then the optional override
 * callback runs. After that, security and SASL values from environment variables prefixed
 * Infrastructure__KafkaAdditionalSettings__ overwrite the matching client config fields. Producer
 * identifier, topic and, for batch producers, transactional id are validated at registration.
 * Bootstrap servers are checked inside the factory on first resolution, falling back to
 * IBravaTiaGenericConfiguration when empty. Consumers are validated only in their factory, for
 * both servers and topics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Confluent.Kafka;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using BravaTia.Infrastructure.GenericConfiguration.Abstractions;
using BravaTia.Infrastructure.Messaging.Abstractions.Consume;
using BravaTia.Infrastructure.Messaging.Abstractions.Models;
using BravaTia.Infrastructure.Messaging.Abstractions.Models.Exceptions;
using BravaTia.Infrastructure.Messaging.Abstractions.Produce;
using BravaTia.Infrastructure.Messaging.Consume;
using BravaTia.Infrastructure.Messaging.Produce;

namespace BravaTia.Infrastructure.Messaging;

public static class StartupHelper
{
    public static void AddBravaTiaKafkaProducer(this IServiceCollection services, IConfiguration kafkaConfiguration)
    {
        AddBravaTiaKafkaProducer(services, kafkaConfiguration, null);
    }

    public static void AddBravaTiaKafkaProducer(this IServiceCollection services, IConfiguration kafkaConfiguration, Action<ProducerSettings>? overrideProducerSettings)
    {
        RegisterProducer<IBravaTiaKafkaProducer, BravaTiaKafkaProducer>(services, kafkaConfiguration, overrideProducerSettings);
    }

    public static void AddBravaTiaKafkaBatchProducer(this IServiceCollection services, IConfiguration kafkaConfiguration)
    {
        AddBravaTiaKafkaBatchProducer(services, kafkaConfiguration, null);
    }

    public static void AddBravaTiaKafkaBatchProducer(this IServiceCollection services, IConfiguration kafkaConfiguration, Action<ProducerSettings>? overrideProducerSettings)
    {
        // requireTransactionalId makes registration fail early when TransactionalId is empty,
        // because the batch producer initializes transactions in its constructor.
        RegisterProducer<IBravaTiaKafkaBatchProducer, BravaTiaKafkaBatchProducer>(services, kafkaConfiguration, overrideProducerSettings, requireTransactionalId: true);
    }

    private static void RegisterProducer<TInterface, TImplementation>(
        IServiceCollection services,
        IConfiguration kafkaConfiguration,
        Action<ProducerSettings>? overrideProducerSettings,
        bool requireTransactionalId = false)
        where TInterface : class
        where TImplementation : class, TInterface
    {
        // The order matters: section binding first, override second, environment values last. The
        // five security fields are assigned without condition, so whatever the environment binding
        // yields replaces values from the section and the override. That includes the
        // KafkaAdditionalSettings defaults when no variable is set.
        var kafkaProducerSettings = new ProducerSettings();
        kafkaConfiguration.Bind(kafkaProducerSettings);
        overrideProducerSettings?.Invoke(kafkaProducerSettings);

        // Apply additional settings from environment variables
        var kafkaAdditionalSettings = new KafkaAdditionalSettings();
        // The prefix is stripped and double underscores become section separators, e.g.
        // Infrastructure__KafkaAdditionalSettings__SaslUsername binds to SaslUsername.
        var additionalSettingsConfiguration = new ConfigurationBuilder()
            .AddEnvironmentVariables(prefix: "Infrastructure__KafkaAdditionalSettings__")
            .Build();
        additionalSettingsConfiguration.Bind(kafkaAdditionalSettings);
        kafkaProducerSettings.ProducerConfig.SslEndpointIdentificationAlgorithm = kafkaAdditionalSettings.SslEndpointIdentificationAlgorithm;
        kafkaProducerSettings.ProducerConfig.SecurityProtocol = kafkaAdditionalSettings.SecurityProtocol;
        kafkaProducerSettings.ProducerConfig.SaslMechanism = kafkaAdditionalSettings.SaslMechanism;
        kafkaProducerSettings.ProducerConfig.SaslUsername = kafkaAdditionalSettings.SaslUsername;
        kafkaProducerSettings.ProducerConfig.SaslPassword = kafkaAdditionalSettings.SaslPassword;

        // The path is used only in error messages. A configuration that is not a
        // ConfigurationSection, such as a root, is reported as "unknown".
        var configSectionPath = (kafkaConfiguration as ConfigurationSection)?.Path ?? "unknown";
        // Only settings fixed at registration are checked here. Bootstrap servers may still be
        // filled in later by the factory, so they are validated there.
        var producerValidationMessage = ValidateProducer(kafkaProducerSettings, requireTransactionalId);
        if (producerValidationMessage != null)
            throw new ProducerConfigValidationException(configSectionPath, producerValidationMessage);

        // The factory captures this one settings instance, so the bootstrap fallback changes it on
        // first resolution. Repeated calls add more registrations for the same interface, and
        // GetByIdentifier chooses among them when they are resolved as an IEnumerable.
        services.AddSingleton<TInterface, TImplementation>(provider =>
        {
            var logger = provider.GetRequiredService<ILogger<TImplementation>>();

            // Generic configuration is looked up only when BootstrapServers is empty, so that
            // service is required only in that case.
            if (string.IsNullOrEmpty(kafkaProducerSettings.ProducerConfig.BootstrapServers))
            {
                var genericConfiguration = GetGenericConfiguration(provider, logger);
                kafkaProducerSettings.ProducerConfig.BootstrapServers = genericConfiguration.KafkaBootstrapServers;
            }
            var bootstrapValidationMessage = ValidateProducerBootstrapServers(kafkaProducerSettings);
            if (bootstrapValidationMessage != null)
                throw new ProducerConfigValidationException(configSectionPath, bootstrapValidationMessage);
            
            // Activator picks the constructor taking ProducerSettings and
            // ILogger<TImplementation>, which both implementations here have. An exception thrown
            // in that constructor, such as a failed transaction init, reaches the resolving code
            // wrapped in TargetInvocationException.
            return (TImplementation)Activator.CreateInstance(typeof(TImplementation), kafkaProducerSettings, logger)!;
        });
    }

    public static void AddBravaTiaKafkaConsumer(this IServiceCollection services, IConfiguration kafkaConfiguration)
    {
        AddBravaTiaKafkaConsumer(services, kafkaConfiguration, null);
    }

    public static void AddBravaTiaKafkaConsumer(this IServiceCollection services, IConfiguration kafkaConfiguration, Action<ConsumerSettings>? overrideConsumerSettings)
    {
        // Starts with an empty topic list so TopicNames is non-null; binding adds the configured
        // topics, and a list still empty fails validation in the factory.
        var kafkaConsumerSettings = new ConsumerSettings(new List<string>());
        kafkaConfiguration.Bind(kafkaConsumerSettings);
        overrideConsumerSettings?.Invoke(kafkaConsumerSettings);

        // The bypass strategy is fixed here; code needing another license strategy can call
        // RegisterConsumer directly.
        RegisterConsumer(services, kafkaConsumerSettings, new BypassLicenseValidationStrategy());
    }

    /// <summary>
    /// Unlike producer registration, nothing is validated here. Checks for bootstrap servers and
    /// topics wait until the consumer is first resolved.
    /// </summary>
    public static void RegisterConsumer(IServiceCollection services, ConsumerSettings consumerSettings, ILicenseValidationStrategy licenseValidationStrategy)
    {
        // Apply additional settings from environment variables
        var kafkaAdditionalSettings = new KafkaAdditionalSettings();
        var additionalSettingsConfiguration = new ConfigurationBuilder()
            .AddEnvironmentVariables(prefix: "Infrastructure__KafkaAdditionalSettings__")
            .Build();
        additionalSettingsConfiguration.Bind(kafkaAdditionalSettings);
        consumerSettings.ConsumerConfig.SslEndpointIdentificationAlgorithm = kafkaAdditionalSettings.SslEndpointIdentificationAlgorithm;
        consumerSettings.ConsumerConfig.SecurityProtocol = kafkaAdditionalSettings.SecurityProtocol;
        consumerSettings.ConsumerConfig.SaslMechanism = kafkaAdditionalSettings.SaslMechanism;
        consumerSettings.ConsumerConfig.SaslUsername = kafkaAdditionalSettings.SaslUsername;
        consumerSettings.ConsumerConfig.SaslPassword = kafkaAdditionalSettings.SaslPassword;
        // SessionTimeoutMs is also overwritten from the environment, which the producer path does
        // not do.
        consumerSettings.ConsumerConfig.SessionTimeoutMs = kafkaAdditionalSettings.ConsumerSessionTimeoutMs;
        
        // Each call adds another IBravaTiaKafkaConsumer singleton, so resolving
        // IEnumerable<IBravaTiaKafkaConsumer> yields every registered consumer.
        services.AddSingleton<IBravaTiaKafkaConsumer, BravaTiaKafkaConsumer>(provider =>
        {
            var logger = provider.GetRequiredService<ILogger<BravaTiaKafkaConsumer>>();

            if (string.IsNullOrEmpty(consumerSettings.ConsumerConfig.BootstrapServers))
            {
                var genericConfiguration = GetGenericConfiguration(provider, logger);
                consumerSettings.ConsumerConfig.BootstrapServers = genericConfiguration.KafkaBootstrapServers;
            }
            var validationMessage = ValidateConsumerConfiguration(consumerSettings);
            if (validationMessage != null)
                throw new ConsumerConfigValidationException(validationMessage);
            
            return new BravaTiaKafkaConsumer(consumerSettings, logger, licenseValidationStrategy);
        });
    }

    /// <summary>
    /// GetRequiredService throws when IBravaTiaGenericConfiguration is not registered. The error is
    /// logged as critical and rethrown, so resolving the producer or consumer fails.
    /// </summary>
    private static IBravaTiaGenericConfiguration GetGenericConfiguration(IServiceProvider serviceProvider, ILogger logger)
    {
        try
        {
            return serviceProvider.GetRequiredService<IBravaTiaGenericConfiguration>();
        }
        catch (Exception e)
        {
            logger.LogCritical(e, "BravaTiaGenericConfig service not registered, please use serviceCollection.AddBravaTiaGenericConfiguration() method to register");
            throw;
        }
    }

    /// <summary>
    /// Returns the first problem found, or null when the settings are valid. Bootstrap servers are
    /// checked before topics.
    /// </summary>
    private static string? ValidateConsumerConfiguration(ConsumerSettings consumerSettings)
    {
        if (string.IsNullOrEmpty(consumerSettings.ConsumerConfig.BootstrapServers))
        {
            return $"BootstrapServers not configured for consumer with identifier {consumerSettings.Identifier}";
        }

        if (!consumerSettings.TopicNames.Any())
        {
            return $"TopicNames empty for consumer with identifier {consumerSettings.Identifier}";
        }

        return null;
    }

    /// <summary>
    /// Checks run in the order identifier, topic, transactional id and return the first failing
    /// message. For example, an empty section reports the missing identifier before anything else.
    /// </summary>
    private static string? ValidateProducer(ProducerSettings producerSettings, bool requireTransactionalId)
    {
        if (string.IsNullOrEmpty(producerSettings.Identifier))
        {
            return "Identifier not configured for producer, likely empty config section was passed";
        }

        if (string.IsNullOrEmpty(producerSettings.TopicName))
        {
            return $"TopicName not configured for producer with identifier '{producerSettings.Identifier}'";
        }

        if (requireTransactionalId && string.IsNullOrEmpty(producerSettings.ProducerConfig.TransactionalId))
        {
            return "TransactionalId must be set for batch producer.";
        }

        return null;
    }

    /// <summary>
    /// Kept apart from ValidateProducer because bootstrap servers may be filled from generic
    /// configuration only when the producer is resolved.
    /// </summary>
    private static string? ValidateProducerBootstrapServers(ProducerSettings producerSettings)
    {
        if (string.IsNullOrEmpty(producerSettings.ProducerConfig.BootstrapServers))
        {
            return $"BootstrapServers not configured for producer with identifier '{producerSettings.Identifier}'";
        }

        return null;
    }
}
