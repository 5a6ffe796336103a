/*
 * Specialises the generic Redis data service base for PersonalDashboardAgentActionsClientInfo
 * entries, giving it the logger and a way to build their comparer.
 */
using System.Diagnostics.CodeAnalysis;
using BravaTia.EUS.Orchestration.Dependencies.Redis;
using BravaTia.EUS.Orchestration.Services.Redis.Base;
using BravaTia.Shared.DI;
using BravaTia.Shared.Models;

namespace BravaTia.EUS.Orchestration.Services.Redis;

public class RedisPersonalDashboardAgentActionsDataService : RedisBaseDataService<PersonalDashboardAgentActionsClientInfo>, IRedisPersonalDashboardAgentActionsDataService
{
    #region Constructors...

    /// <summary>
    /// The base is given a lambda, not a comparer, and each call of it creates a new
    /// PersonalDashboardAgentActionsClientInfoComparer.
    /// </summary>
    public RedisPersonalDashboardAgentActionsDataService(ILogger logger) : base(logger, () => new PersonalDashboardAgentActionsClientInfoComparer())
    {
    }

    #endregion
}
