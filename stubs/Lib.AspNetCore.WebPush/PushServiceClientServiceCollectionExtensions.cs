// Stand-in for the Lib.AspNetCore.WebPush package (not served): registers Lib.Net.Http.WebPush's
// PushServiceClient with VAPID authentication from PushServiceClientOptions, and a memory VAPID token cache.
using System;
using Lib.Net.Http.WebPush;
using Lib.Net.Http.WebPush.Authentication;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;

namespace Lib.AspNetCore.WebPush
{
    /// <summary>
    /// Holds only the VAPID subject and key pair. The package's options also include defaults such
    /// as DefaultTimeToLive and AutoRetryAfter, which this stub leaves out.
    /// </summary>
    public class PushServiceClientOptions
    {
        public string Subject { get; set; }
        public string PublicKey { get; set; }
        public string PrivateKey { get; set; }
    }

    public static class PushServiceClientServiceCollectionExtensions
    {
        public static IServiceCollection AddPushServiceClient(this IServiceCollection services, Action<PushServiceClientOptions> configureOptions)
        {
            services.Configure(configureOptions);
            services.AddHttpClient(nameof(PushServiceClient));
            services.TryAddTransient(provider =>
            {
                var options = provider.GetRequiredService<IOptions<PushServiceClientOptions>>().Value;
                var client = new PushServiceClient(provider.GetRequiredService<System.Net.Http.IHttpClientFactory>().CreateClient(nameof(PushServiceClient)));
                if (!string.IsNullOrEmpty(options.PublicKey) && !string.IsNullOrEmpty(options.PrivateKey))
                    client.DefaultAuthentication = new VapidAuthentication(options.PublicKey, options.PrivateKey)
                    {
                        Subject = options.Subject,
                        TokenCache = provider.GetService<IVapidTokenCache>()
                    };
                return client;
            });
            return services;
        }

        public static IServiceCollection AddMemoryVapidTokenCache(this IServiceCollection services)
        {
            services.AddMemoryCache();
            services.TryAddSingleton<IVapidTokenCache, MemoryVapidTokenCache>();
            return services;
        }

        private sealed class MemoryVapidTokenCache(IMemoryCache cache) : IVapidTokenCache
        {
            public void Put(string audience, DateTimeOffset expiration, string token) => cache.Set(audience, token, expiration);
            public string Get(string audience) => cache.TryGetValue(audience, out string token) ? token : null;
        }
    }
}
