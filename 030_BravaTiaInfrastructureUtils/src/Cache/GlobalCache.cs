/*
 * Wraps the shared MemoryCache.Default in static string-keyed set, get, remove and clear calls, so
 * all callers share the same entries.
 */
using System.Runtime.Caching;

namespace BravaTia.Infrastructure.Utils.Cache;

public static class GlobalCache
{
    private static readonly ObjectCache Cache;

    public const string CloudModeKey = "CloudMode";

    public const string EnableSecurityKey = "EnableSecurity";
    
    static GlobalCache()
    {
        Cache ??= MemoryCache.Default;
    }

    public static void SaveObjectToCache(string key, object value)
    {
        // A default policy sets no expiration, so entries stay until removed, cleared or trimmed
        // by the cache.
        CacheItemPolicy policy = new();

        Cache.Set(key, value, policy);
    }

    public static object GetObjectFromCache(string key)
    {
        return Cache.Get(key);
    }

    public static void DeleteObjectFromCache(string key)
    {
        Cache.Remove(key);
    }

    public static void ClearCache()
    {
        // ToList copies the entries first, so removing keys doesn't change the cache while it is
        // enumerated.
        Cache.ToList().ForEach(a => Cache.Remove(a.Key));
    }
}
