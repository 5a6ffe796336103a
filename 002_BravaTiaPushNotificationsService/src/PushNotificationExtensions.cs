/*
 * Registers the web push client, configured from the "PushServiceClient" configuration section,
 * and the services that build, queue, deliver and store push notifications. It returns the same
 * collection so calls can be chained.
 */
using LiteDB;
using Lib.AspNetCore.WebPush;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Configuration;
using BravaTia.PushNotifications.Service.Infrastructure;
using BravaTia.PushNotifications.Service.Persistence;
using BravaTia.PushNotifications.Service.Services;
using Microsoft.Extensions.Hosting;

namespace BravaTia.PushNotifications.Service
{
    public static class PushNotificationExtensions
    {
        public static IServiceCollection ConfigurePushNotifications(this IServiceCollection services, IConfiguration configuration)
        {
            // Subject, public key and private key are the VAPID values read when the options are
            // built; AddMemoryVapidTokenCache keeps signed VAPID tokens in memory so they can be
            // reused between sends.
            services.AddPushServiceClient(options =>
                {
                    IConfigurationSection pushClientConfiguration = configuration.GetSection("PushServiceClient");
                    options.Subject = pushClientConfiguration.GetValue<string>("Subject");
                    options.PublicKey = pushClientConfiguration.GetValue<string>("PublicKey");
                    options.PrivateKey = pushClientConfiguration.GetValue<string>("PrivateKey");
                })
                .AddMemoryVapidTokenCache();
  
            services.AddTransient<IPushNotificationPayloadService, PushNotificationPayloadService>();
            services.AddScoped<IPushSubscriptionStore, PushSubscriptionStore>();
            services.AddScoped<IPushNotificationService, PushNotificationService>();
            services.AddSingleton<IHostedService, PushNotificationsDequeuer>();
            // Singleton, so the scoped senders that enqueue and the singleton dequeuer share one
            // queue.
            services.AddSingleton<IPushNotificationsQueueService, PushNotificationsQueueService>();
            services.AddSingleton<IPushSubscriptionDatabase, PushSubscriptionDatabase>();

            return services;
        }
    }
}
