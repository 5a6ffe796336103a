/*
 * Wraps MemoryCache.Default behind string keys; the constants name the keys that callers pass to
 * save, get and delete objects.
 */
using System.Linq;
using System.Runtime.Caching;

namespace BravaTia.Ldap.Common
{
    /// <summary>
    /// Process-wide in-memory cache of the LDAP Service and Agent; entries do not expire.
    /// </summary>
    public static class CacheHelper
    {
        public const string DssAuthSettings = "DssAuthSettings";
        public const string DssAuthTokenKey = "DssAuthToken";
        public const string DssCloudModeKey = "DssCloudMode";
        public const string DssSecurityPropertiesKey = "DssSecurityProperties";
        public const string DssTookSecurityProperties = "DssTookSecurityProperties";
        public const string DsaSecurityPropertiesKey = "DsaSecurityProperties";
        public const string DsaTookSecurityProperties = "DsaTookSecurityProperties";
        public const string DsaLastDateJobsClear = "DsaLastDateJobsClear";
        public const string ActiveUsersRefreshDateKey = "ActiveUsersRefreshDate";

        /// <summary>
        /// MemoryCache.Default is a single instance per process, so anything stored here is shared
        /// by every caller and by any other code that uses that default cache.
        /// </summary>
        private static readonly ObjectCache Cache = MemoryCache.Default;

        /// <summary>Starts from an empty cache.</summary>
        public static void InitCache()
        {
            // ToList copies the entries first, so removing them does not change the cache while it
            // is being enumerated.
            Cache.ToList().ForEach(entry => Cache.Remove(entry.Key));
        }

        public static void SaveObjectToCache(string key, object value)
        {
            // Set overwrites any earlier value under the same key; a default policy sets no
            // expiration, though MemoryCache can still trim entries under memory pressure.
            Cache.Set(key, value, new CacheItemPolicy());
        }

        /// <summary>Null when the key is absent.</summary>
        public static object GetObjectFromCache(string key)
        {
            return Cache.Get(key);
        }

        public static void DeleteObjectFromCache(string key)
        {
            Cache.Remove(key);
        }
    }
}
