/*
 * Tests the caching library in its memory-only and hybrid registrations, the key builder, and the
 * Redis TTL set for batch writes. Build wires a fresh provider per test from an in-memory
 * configuration. Its Redis connection string is null unless one is given, and that is what leaves
 * the plain registration without Redis.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BravaTia.Infrastructure.Caching;
using BravaTia.Infrastructure.Caching.Helpers;
using BravaTia.Infrastructure.Caching.Services.Interfaces;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using StackExchange.Redis;
using Xunit;

namespace Libraries.Tests.Infrastructure;

public class CachingTests
{
    private static IServiceProvider Build(Action<IServiceCollection, IConfiguration> register, string redis = null)
    {
        var configuration = new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string> { ["Redis:ConnectionString"] = redis })
            .Build();
        var services = new ServiceCollection().AddLogging();
        register(services, configuration);
        return services.BuildServiceProvider();
    }

    [Theory]
    [InlineData("orders", "orders:svc:orders")]
    [InlineData(" ", null)]
    [InlineData(null, null)]
    public void FullKey_IsPrefixColonKey_AndBlankKeysAreRefused(string key, string expected)
    {
        // A null expected marks the blank-key cases, which must throw; otherwise the full key is
        // the prefix, a colon and the key.
        if (expected == null)
            Assert.Throws<ArgumentNullException>(() => CacheKeyBuilder.BuildFullKey("orders:svc", key));
        else
            Assert.Equal(expected, CacheKeyBuilder.BuildFullKey("orders:svc", key));
    }

    [Fact]
    public async Task MemoryCache_LoadsOnMissOnly_RefusesNull_AndHasNoBatchWithoutRedis()
    {
        var cache = Build((s, c) => s.AddDistributedCaching(c)).GetRequiredService<IDistributedCacheService>();
        var loads = 0;
        Func<Task<string>> load = () => { loads++; return Task.FromResult("v1"); };

        Assert.Equal("v1", await cache.GetOrRefreshAsync("k", load, 5));
        Assert.Equal("v1", await cache.GetOrRefreshAsync("k", load, 5));
        // The second call finds the cached value, so the loader ran only once.
        Assert.Equal(1, loads);
        Assert.Equal("v1", await cache.GetAndRemoveAsync<string>("k"));
        // GetAndRemoveAsync returns the value and removes it, so the next read is null.
        Assert.Null(await cache.GetAsync<string>("k"));

        await Assert.ThrowsAsync<InvalidOperationException>(() => cache.GetOrRefreshAsync("n", () => Task.FromResult<string>(null), 5));
        // Batch reads need Redis; without it the memory cache throws a configuration exception,
        // matched here by type name.
        var batch = await Assert.ThrowsAnyAsync<Exception>(() => cache.GetAsync<string>(new[] { "k" }));
        Assert.Equal("DistributedCacheConfigurationException", batch.GetType().Name);
    }

    [Fact]
    public async Task MemoryCache_ValueTypeMissLoadsAndCachesTheValue()
    {
        var cache = Build((s, c) => s.AddDistributedCaching(c)).GetRequiredService<IDistributedCacheService>();
        Assert.Equal(7, await cache.GetOrRefreshAsync("count", () => Task.FromResult(7), 5));
        Assert.Equal(7, await cache.GetAsync<int>("count"));
    }

    [Fact]
    public async Task Hybrid_KeepsMemoryAndRedisApart_AndBatchTtlIsTheShorterOfAbsoluteAndSliding()
    {
        var provider = Build((s, c) => s.AddHybridDistributedCaching(c), "127.0.0.1:6379");
        var memory = provider.GetRequiredService<IMemoryDistributedCacheService>();
        var redis = provider.GetRequiredService<IRedisDistributedCacheService>();
        var key = Guid.NewGuid().ToString("N");

        await memory.SetAsync(key, "in-memory", 5);
        // A value set through the memory service is not visible through the Redis one, so the two
        // are separate stores.
        Assert.Null(await redis.GetAsync<string>(key));

        var options = new DistributedCacheEntryOptions { AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(10), SlidingExpiration = TimeSpan.FromMinutes(30) };
        Assert.True(await redis.SetAsync(new Dictionary<string, int> { [key] = 7 }, options));
        Assert.Equal(7, (await redis.GetAsync<int>(new[] { key, "missing" + key }))[key]);
        var ttl = await provider.GetRequiredService<IConnectionMultiplexer>().GetDatabase()
            .KeyTimeToLiveAsync(CacheKeyBuilder.BuildFullKey(CacheKeyBuilder.ResolveServiceNamePrefix(), key));
        // An absolute expiry of 10 minutes against a sliding one of 30 gives a TTL of the shorter,
        // 10; the range allows for the time passed since the write.
        Assert.InRange(ttl!.Value.TotalMinutes, 9, 10);

        var past = new DistributedCacheEntryOptions { AbsoluteExpiration = DateTimeOffset.UtcNow.AddMinutes(-1) };
        var ex = await Assert.ThrowsAnyAsync<Exception>(() => redis.SetAsync(new Dictionary<string, int> { [key] = 8 }, past));
        Assert.Equal("DistributedCacheExpirationTimeException", ex.GetType().Name);
        // The key listed twice is removed once, so the count is 1; this also cleans up the test
        // key.
        Assert.Equal(1, await redis.RemoveAsync(new[] { key, key }));
    }
}
