/*
 * Registers the SignalR hub connection managers, the Redis data services and a hosted service in
 * the dependency injection container, all as singletons, so every consumer shares one instance of
 * each for the application's lifetime.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using BravaTia.EUS.Orchestration.Dependencies.Redis;
using BravaTia.EUS.Orchestration.Dependencies.SignalR;
using BravaTia.EUS.Orchestration.Services.Redis;
using BravaTia.EUS.Orchestration.Services.SignalR;
using StackExchange.Redis;

namespace BravaTia.EUS.Orchestration;

public static class RedisExtensions
{
    /// <summary>
    /// Each interface resolves to a single shared instance; calling this twice adds duplicate
    /// descriptors, and resolving one service then yields the last registration.
    /// </summary>
    public static IServiceCollection AddRedisOrchestration(this IServiceCollection collection)
    {
        // SignalR / Notifications managers
        collection.AddSingleton<IAgentsHubConnectionManager, AgentsHubConnectionManager>();
        collection.AddSingleton<ILogWindowHubConnectionManager, LogWindowHubConnectionManager>();
        collection.AddSingleton<IPersonalDashboardAgentActionsHubConnectionManager, PersonalDashboardAgentActionsHubConnectionManager>();
        collection.AddSingleton<ISocketNotificationsHubConnectionManager, SocketNotificationsHubConnectionManager>();

        // Redis Data Services
        collection.AddSingleton<IRedisAgentDataService, RedisAgentDataService>();
        collection.AddSingleton<IRedisLogWindowDataService, RedisLogWindowDataService>();
        collection.AddSingleton<IRedisPersonalDashboardAgentActionsDataService, RedisPersonalDashboardAgentActionsDataService>();
        collection.AddSingleton<IRedisProcessesPublisher, RedisProcessesPublisher>();
        collection.AddSingleton<IRedisPushSubscriptionDataService, RedisPushSubscriptionDataService>();
        collection.AddSingleton<IRedisSocketNotificationDataService, RedisSocketNotificationDataService>();

        // Hosted Services
        collection.AddSingleton<IHostedService, RedisSubscriptionHostedService>();

        // Returning the same collection lets registrations be chained.
        return collection;
    }
}
