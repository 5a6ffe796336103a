/*
 * Groups the Redis server string, the default database number and five channel descriptors for
 * agents, socket notifications, the log window, personal dashboard agent actions and processes.
 * Every member except DefaultDatabase is read-only and is fixed when the object is constructed.
 */
namespace BravaTia.Shared.Models.Redis;

public class RedisConfig
{
    public string Server { get; }
    /// <summary>
    /// This is the only settable member, so the database index can change after construction while
    /// the server and the channels cannot.
    /// </summary>
    public int DefaultDatabase { get; set; }
    public RedisChannelDetails AgentChannel { get; }
    public RedisChannelDetails SocketNotificationsChannel { get; }
    public RedisChannelDetails LogWindowChannel { get; }
    public RedisChannelDetails PersonalDashboardAgentActionsChannel { get; }
    public RedisChannelDetails ProcessesChannel { get; }

    public RedisConfig(
        string server,
        int defaultDatabase,
        RedisChannelDetails agentChannel,
        RedisChannelDetails socketNotificationsChannel,
        RedisChannelDetails logWindowChannel,
        RedisChannelDetails personalDashboardAgentActionsChannel,
        RedisChannelDetails processesChannel)
    {
        Server = server;
        DefaultDatabase = defaultDatabase;
        AgentChannel = agentChannel;
        SocketNotificationsChannel = socketNotificationsChannel;
        LogWindowChannel = logWindowChannel;
        PersonalDashboardAgentActionsChannel = personalDashboardAgentActionsChannel;
        ProcessesChannel = processesChannel;
    }
}
