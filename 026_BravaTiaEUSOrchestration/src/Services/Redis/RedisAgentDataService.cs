/*
 * Specialises the generic Redis data service base for AgentInfo records, passing the logger
 * straight through.
 */
using System.Diagnostics.CodeAnalysis;
using BravaTia.EUS.Orchestration.Dependencies.Redis;
using BravaTia.EUS.Orchestration.Services.Redis.Base;
using BravaTia.Shared.DI;
using BravaTia.Shared.Models;

namespace BravaTia.EUS.Orchestration.Services.Redis;

public class RedisAgentDataService : RedisBaseDataService<AgentInfo>, IRedisAgentDataService
{
    #region Constructors...

    /// <summary>
    /// The lambda builds a new AgentInfoComparer on each call, so the base receives a factory
    /// rather than one shared instance.
    /// </summary>
    public RedisAgentDataService(ILogger logger) : base(logger, () => new AgentInfoComparer())
    {
    }
    
    #endregion
}
