/*
 * Process-wide key/value store over MemoryCache.Default, shared by every caller in the process.
 * The constants are the keys callers use for shared settings and credential lists. Values are
 * stored as object, so readers must cast them.
 */
using System.Runtime.Caching;

namespace BravaTia.CloudBrokerAgent.Application.Common.Cache
{
    public static class GlobalCache
    {
        public const string CloudModeKey = "CloudMode";
        public const string EnableSecurityKey = "EnableSecurity";
        public const string AuthSettingsKey = "Auth";
        public const string PluginCredentialsList = "PluginCredentialsList";

        private static readonly ObjectCache _cache = MemoryCache.Default;

        public static void SaveObjectToCache(string key, object value)
        {
            // An empty policy sets no expiration time on the entry.
            var policy = new CacheItemPolicy() { };
            _cache.Set(key, value, policy);
        }

        public static object GetObjectFromCache(string key)
        {
            return _cache.Get(key);
        }

        public static void DeleteObjectFromCache(string key)
        {
            _cache.Remove(key);
        }

        public static void ClearCache()
        {
            // The entries are copied into a list first, so removing them does not change the cache
            // while it is being enumerated.
            var allElements = _cache.ToList();
            allElements.ForEach(a => _cache.Remove(a.Key));
        }
    }
}
