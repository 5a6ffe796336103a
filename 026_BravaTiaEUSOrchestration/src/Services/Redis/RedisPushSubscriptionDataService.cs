/*
 * Specialises the generic Redis data service base for PushSubscriptionModel entries, supplying the
 * logger and a comparer factory.
 */
using System.Diagnostics.CodeAnalysis;
using BravaTia.EUS.Orchestration.Dependencies.Redis;
using BravaTia.EUS.Orchestration.Services.Redis.Base;
using BravaTia.Shared.DI;
using BravaTia.Shared.Models.Notifications;

namespace BravaTia.EUS.Orchestration.Services.Redis;

public class RedisPushSubscriptionDataService : RedisBaseDataService<PushSubscriptionModel>, IRedisPushSubscriptionDataService
{
    #region Constructors...

    /// <summary>
    /// Each time the base invokes the lambda it gets a new PushSubscriptionModelComparer, so no
    /// comparer instance is shared.
    /// </summary>
    public RedisPushSubscriptionDataService(ILogger logger) : base(logger, () => new PushSubscriptionModelComparer())
    {
    }

    #endregion
}
