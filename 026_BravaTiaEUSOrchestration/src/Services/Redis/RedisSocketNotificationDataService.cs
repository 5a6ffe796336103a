/*
 * Specialises the generic Redis data service base for SocketNotificationClientInfo entries,
 * forwarding the logger and a comparer factory.
 */
using System.Diagnostics.CodeAnalysis;
using BravaTia.EUS.Orchestration.Dependencies.Redis;
using BravaTia.EUS.Orchestration.Services.Redis.Base;
using BravaTia.Shared.DI;
using BravaTia.Shared.Models.Notifications;

namespace BravaTia.EUS.Orchestration.Services.Redis;

public class RedisSocketNotificationDataService : RedisBaseDataService<SocketNotificationClientInfo>, IRedisSocketNotificationDataService
{
    #region Constructors...

    /// <summary>
    /// The lambda constructs a new SocketNotificationClientInfoComparer on every call rather than
    /// capturing one shared comparer.
    /// </summary>
    public RedisSocketNotificationDataService(ILogger logger) : base(logger, () => new SocketNotificationClientInfoComparer())
    {
    }

    #endregion
}
