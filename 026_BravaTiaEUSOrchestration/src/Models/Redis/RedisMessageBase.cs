/*
 * Base for Redis messages, holding the sending instance's identifier, set once at construction.
 */
namespace BravaTia.EUS.Orchestration.Models.Redis;

public abstract class RedisMessageBase
{
    public Guid EusInstanceIdentifier { get; }

    protected RedisMessageBase(Guid eusInstanceIdentifier)
    {
        this.EusInstanceIdentifier = eusInstanceIdentifier;
    }
}
