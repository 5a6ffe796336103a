/*
 * Kinds of log-window Redis message, with each integer value fixed explicitly.
 */
namespace BravaTia.EUS.Orchestration.Models.Redis;

public enum LogWindowRedisMessageType
{
    UpdateConnectedAgents = 0,

    ShowLog = 1
}
