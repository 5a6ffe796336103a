using System.Reflection;

namespace BravaTia.Infrastructure.Caching.Helpers
{
    public static class CacheKeyBuilder
    {
        /// <summary>
        /// Constructs a cache key composed of a service name prefix and a specified key where <br/>
        /// Format: {serviceName}:{key}
        /// </summary>
        public static string BuildFullKey(string servicePrefix, string key)
        {
            // Null, empty and whitespace keys are rejected so that no entry is stored under the
            // bare prefix.
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }

            return servicePrefix + ":" + key;
        }

        /// <summary>
        /// Resolves the service name using the global namespace and the main application name.
        /// </summary>
        public static string ResolveServiceNamePrefix()
        {
            // The entry assembly can be null, for instance in some test hosts, and then the fixed
            // "UnknownService" prefix is used.
            var assemblyName = Assembly.GetEntryAssembly()?.GetName().Name;

            return !string.IsNullOrWhiteSpace(assemblyName)
                ? NormalizeServiceName(assemblyName)
                : "UnknownService";
        }

        /// <summary>
        /// Example: "My.Orders Api" becomes "My:Orders:Api", so namespace segments become key
        /// segments.
        /// </summary>
        private static string NormalizeServiceName(string name)
            => name.Trim().Replace(".", ":").Replace(" ", "");
    }
}
