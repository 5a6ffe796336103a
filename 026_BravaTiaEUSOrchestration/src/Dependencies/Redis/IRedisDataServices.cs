/*
 * Gives the generic Redis data service five concrete interfaces, one per stored model, with no
 * added members, so dependency injection can register and resolve each model's service separately.
 */
using BravaTia.EUS.Orchestration.Dependencies.Redis.Base;
using BravaTia.Shared.Models;
using BravaTia.Shared.Models.Notifications;

namespace BravaTia.EUS.Orchestration.Dependencies.Redis;

public interface IRedisAgentDataService : IRedisDataService<AgentInfo> { }

public interface IRedisLogWindowDataService : IRedisDataService<LogWindowClientInfo> { }

public interface IRedisPersonalDashboardAgentActionsDataService : IRedisDataService<PersonalDashboardAgentActionsClientInfo> { }

public interface IRedisPushSubscriptionDataService : IRedisDataService<PushSubscriptionModel> { }

public interface IRedisSocketNotificationDataService : IRedisDataService<SocketNotificationClientInfo> { }
