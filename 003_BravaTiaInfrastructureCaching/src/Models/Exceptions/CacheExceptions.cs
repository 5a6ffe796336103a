/*
 * Two internal exception types mark this library's own failures. The configuration one is thrown
 * when cache registration cannot go ahead, and the expiration one when an absolute expiration is
 * not in the future.
 */
namespace BravaTia.Infrastructure.Caching.Models.Exceptions
{
    [Serializable]
    internal class DistributedCacheConfigurationException : Exception
    {
        internal DistributedCacheConfigurationException() { }
        internal DistributedCacheConfigurationException(string message) : base(message) { }
        internal DistributedCacheConfigurationException(string message, Exception inner) : base(message, inner) { }
    }
    
    [Serializable]
    internal class DistributedCacheExpirationTimeException : Exception
    {
        internal DistributedCacheExpirationTimeException() { }
        internal DistributedCacheExpirationTimeException(string message) : base(message) { }
        internal DistributedCacheExpirationTimeException(string message, Exception inner) : base(message, inner) { }
    }
}
