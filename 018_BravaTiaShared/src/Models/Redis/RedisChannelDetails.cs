/*
 * Wraps a Redis channel name that is set once, in the constructor.
 */
namespace BravaTia.Shared.Models.Redis;

public class RedisChannelDetails
{
    public string Channel { get; }

    public RedisChannelDetails(string channel)
    {
        Channel = channel;
    }
}
