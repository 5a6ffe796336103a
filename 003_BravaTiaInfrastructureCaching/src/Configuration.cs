using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using BravaTia.Infrastructure.Caching.Models.Exceptions;
using BravaTia.Infrastructure.Caching.Services.Implementations;
using BravaTia.Infrastructure.Caching.Services.Interfaces;
using StackExchange.Redis;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using IDistributedCacheService = BravaTia.Infrastructure.Caching.Services.Interfaces.IDistributedCacheService;

namespace BravaTia.Infrastructure.Caching
{
    /// <summary>
    /// Registration entry points for the cache services; the Redis connection string alone decides
    /// whether Redis is used.
    /// </summary>
    public static class Configuration
    {
        /// <summary>
        /// Conditionally adds distributed caching to the specified service collection.
        /// The method also registers and resolves related services between <see cref="IDistributedCacheService"/>, <see cref="IDistributedCache"/> and <see cref="IConnectionMultiplexer"/> (if using Redis as a distributed cache).
        /// </summary>
        /// <param name="services">The service collection to which the distributed caching service is to be registered.</param>
        /// <param name="configuration">Configuration containing distributed caching settings - the following settings are used:
        /// <br></br>1. "Redis:ConnectionString" - Redis connection string. When supplied, uses Redis distributed cache.
        /// <br></br>2. If None of the Redis settings are provided, uses memory distributed cache.
        /// See https://redis.io/docs/latest/develop/clients/dotnet/connect/#connection-options for the available options that you can specify as `Redis`.</param>
        /// <returns>The service collection with the registered distributed caching service.</returns>
        public static IServiceCollection AddDistributedCaching(this IServiceCollection services, IConfiguration configuration)
        {
            var redisConnectionString = GetRedisConnectionString(configuration);

            // A missing, empty or whitespace-only "Redis:ConnectionString" counts as absent, so
            // the service falls back to the in-memory cache.
            if (string.IsNullOrWhiteSpace(redisConnectionString))
            {
                services.AddDistributedMemoryCache();
            }
            else
            {
                // This opens the Redis connection during registration, so an unreachable server
                // surfaces at startup rather than on first cache use.
                services.AddDistributedRedisCache(configuration, redisConnectionString);
            }

            // Redis and memory distributed cache are exclusive.

            services.TryAddSingleton<IDistributedCacheService>(serviceProvider =>
                new DistributedCacheService(serviceProvider.GetRequiredService<IDistributedCache>(),
                    serviceProvider.GetRequiredService<ILogger<IDistributedCacheService>>(),
                    serviceProvider.GetService<IConnectionMultiplexer>()));

            return services;
        }

        /// <summary>
        /// Conditionally adds hybrid distributed caching to the service collection. The method registers and resolves both Redis and Memory as distributed caches.
        /// </summary>
        /// <param name="services">The service collection to which the distributed caching service is to be registered.</param>
        /// <param name="configuration">Configuration containing distributed caching settings. To use Redis, the following settings are used:
        /// <br></br>1. "Redis:ConnectionString" - Redis connection string. When supplied, uses Redis distributed cache.
        /// See https://redis.io/docs/latest/develop/clients/dotnet/connect/#connection-options for the available options that you can specify as `Redis`.</param>
        /// <returns>The service collection with the registered hybrid distributed caching service.</returns>
        public static IServiceCollection AddHybridDistributedCaching(this IServiceCollection services, IConfiguration configuration)
        {
            var redisConnectionString = GetRedisConnectionString(configuration);

            if (string.IsNullOrWhiteSpace(redisConnectionString))
            {
                // Hybrid mode cannot fall back to memory alone, so a missing connection string is
                // a configuration error instead of a silent downgrade.
                throw new DistributedCacheConfigurationException(
                    "Hybrid mode requires the Redis connection string that was not provided in the configuration.");
            }

            // Order matters: the unkeyed Redis IDistributedCache registration must exist before it
            // can be moved under a key.
            services.AddDistributedRedisCache(configuration, redisConnectionString)
                .AddKeyedDistributedCaches();

            // The memory service resolves its cache by the "MemoryDistributedCache" key; the
            // string must match the key registered in AddKeyedDistributedCaches.
            services.TryAddSingleton<IMemoryDistributedCacheService>(serviceProvider =>
                new MemoryDistributedCacheService(serviceProvider.GetRequiredKeyedService<IDistributedCache>("MemoryDistributedCache"),
                    serviceProvider.GetRequiredService<ILogger<IMemoryDistributedCacheService>>()));

            // The Redis service requires the multiplexer here, unlike the single-cache path where
            // it is optional.
            services.TryAddSingleton<IRedisDistributedCacheService>(serviceProvider =>
                new RedisDistributedCacheService(serviceProvider.GetRequiredKeyedService<IDistributedCache>("RedisDistributedCache"),
                    serviceProvider.GetRequiredService<ILogger<IRedisDistributedCacheService>>(),
                    serviceProvider.GetRequiredService<IConnectionMultiplexer>()));

            return services;
        }

        private static string? GetRedisConnectionString(IConfiguration configuration)
            => configuration.GetValue<string>("Redis:ConnectionString");

        /// <summary>
        /// Adds the necessary services for the Redis distributed cache and configures it using the provided Redis connection string and configuration settings.
        /// </summary>
        /// <param name="services">The service collection to which the Redis distributed cache services are to be added.</param>
        /// <param name="configuration">Configuration containing distributed caching settings.
        /// See https://redis.io/docs/latest/develop/clients/dotnet/connect/#connection-options for the available options that you can specify as `Redis`.</param>
        /// <param name="redisConnectionString">Redis connection string.</param>
        /// <returns>The service collection with the registered hybrid distributed caching service.</returns>
        private static IServiceCollection AddDistributedRedisCache(this IServiceCollection services, IConfiguration configuration, string redisConnectionString)
        {
            // The parsed connection string supplies the base options; bound values from the
            // "Redis" section then override matching fields.
            var redisOptions = ConfigurationOptions.Parse(redisConnectionString);
            configuration
                .GetSection("Redis")
                .Bind(redisOptions);

            var multiplexer = ConnectionMultiplexer.Connect(redisOptions);
            // TryAdd keeps any multiplexer registered earlier, but the cache below always uses the
            // instance created here.
            services.TryAddSingleton<IConnectionMultiplexer>(multiplexer); // Registering IConnectionMultiplexer is necessary to ensure connection resilience, caching services depend on this.

            services.AddStackExchangeRedisCache(redisOptions =>
            {
                // Reusing this one multiplexer keeps the cache and the services on a single shared
                // connection instead of opening a second one.
                redisOptions.ConnectionMultiplexerFactory = () => Task.FromResult<IConnectionMultiplexer>(multiplexer); // Uses the injected IConnectionMultiplexer instance.
            });

            return services;
        }

        private static IServiceCollection AddKeyedDistributedCaches(this IServiceCollection services)
        {
            // Only the unkeyed registration is taken; an existing keyed IDistributedCache is left
            // alone.
            var descriptor = services.FirstOrDefault(d => d.ServiceType == typeof(IDistributedCache) && d.ServiceKey is null);
            // A factory or instance registration has no ImplementationType and cannot be
            // re-registered under a key, so it is rejected.
            if (descriptor?.ImplementationType is null)
            {
                throw new DistributedCacheConfigurationException(
                    "Unable to properly configure Redis cache as a keyed service. Redis cache was added, but the IDistributedCache service descriptor could not be retrieved.");
            }

            // Removing the unkeyed entry stops plain IDistributedCache consumers from resolving
            // Redis implicitly in hybrid mode.
            services.Remove(descriptor!);
            services.TryAdd(ServiceDescriptor.KeyedSingleton<IDistributedCache, MemoryDistributedCache>("MemoryDistributedCache"));
            services.TryAddKeyedSingleton(typeof(IDistributedCache), "RedisDistributedCache", descriptor.ImplementationType);

            return services;
        }
    }
}
