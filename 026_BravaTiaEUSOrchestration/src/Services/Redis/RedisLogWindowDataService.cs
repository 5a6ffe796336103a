/*
 * Specialises the generic Redis data service base for LogWindowClientInfo entries, handing it the
 * logger and a comparer factory.
 */
using System.Diagnostics.CodeAnalysis;
using BravaTia.EUS.Orchestration.Dependencies.Redis;
using BravaTia.EUS.Orchestration.Services.Redis.Base;
using BravaTia.Shared.DI;
using BravaTia.Shared.Models;

namespace BravaTia.EUS.Orchestration.Services.Redis;

public class RedisLogWindowDataService : RedisBaseDataService<LogWindowClientInfo>, IRedisLogWindowDataService
{
    #region Constructors...

    /// <summary>
    /// Each call of the lambda yields a new LogWindowClientInfoComparer instead of one instance
    /// shared by every caller.
    /// </summary>
    public RedisLogWindowDataService(ILogger logger) : base(logger, () => new LogWindowClientInfoComparer())
    {
        
    }

    #endregion
}
