/*
 * Throttles release-license requests per user name for three minutes. AddToCache marks a user, and
 * CanSendRequest returns false while that mark exists. In cloud mode the mark is a Redis set
 * stored under the user name as its key; otherwise it is an IMemoryCache entry with the same key.
 * Both methods choose the store from _config.IsCloudMode, so they see each other's marks only when
 * the mode matches.
 */
using Microsoft.Extensions.Caching.Memory;

using BravaTia.EUS.Orchestration.Services.Redis;
using BravaTia.Shared.DI;
using StackExchange.Redis;

namespace BravaTia.EUS.Services
{
    public class ReleaseLicenseRequestsDataService : IReleaseLicenseRequestsDataService
    {
        private readonly IConfig _config;
        private readonly IMemoryCache _memoryCache;

        /// <summary>
        /// Set to the static RedisConnectionFactory.GetConnection and awaited on every cloud-mode
        /// call.
        /// </summary>
        private readonly Func<Task<StackExchange.Redis.MultiplexerPool.IReconnectableConnectionMultiplexer>> _getRedisConnection =
            RedisConnectionFactory.GetConnection;

        public ReleaseLicenseRequestsDataService(IConfig config, IMemoryCache memoryCache)
        {
            _config = config;
            _memoryCache = memoryCache;
        }

        public async Task<bool> CanSendRequest(string username)
        {
            if (_config.IsCloudMode)
            {
                var connectionMultiplexerPool = await _getRedisConnection();
                var db = connectionMultiplexerPool.Connection.GetDatabase();
                var usernamesMembers = await db.SetMembersAsync(username);
                // A missing key returns no set members, so it allows sending just as an empty set
                // does.
                return !usernamesMembers.Any();
            }
            return !_memoryCache.TryGetValue<string>(username, out _);
        }

        public async Task AddToCache(string username)
        {
            if (_config.IsCloudMode)
            {
                var redisConnection = await _getRedisConnection();
                var db = redisConnection.Connection.GetDatabase();
                await db.SetAddAsync(username, string.Empty);
                // Setting the expiry after each add restarts the three-minute window whenever the
                // same user is added again.
                db.KeyExpire(username, TimeSpan.FromMinutes(3));
            }
            else
            {
                // Setting an existing key replaces the entry and restarts its three-minute expiry.
                _memoryCache.Set(username, string.Empty, TimeSpan.FromMinutes(3));
            }
        }
    }
}
