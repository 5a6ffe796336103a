/*
 * Holds an immutable username, customer id and key type as one Redis key; ToString writes all
 * three inside brackets.
 */
namespace BravaTia.Shared.Models.Redis;

public class RedisStoreKey
{
    public string Username { get; }
    public string CustomerId { get; }
    public RedisStoreKeyType Type { get; }

    public RedisStoreKey(string username, string customerId, RedisStoreKeyType type)
    {
        Username = username;
        CustomerId = customerId;
        Type = type;
    }

    public override string ToString()
    {
        return $"[Username = {Username}, CustomerId = {CustomerId}, RedisStoreKeyType = {Type}]";
    }
}
