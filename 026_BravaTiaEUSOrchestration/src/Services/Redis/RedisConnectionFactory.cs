/*
 * Keeps one process-wide pool of Redis connection multiplexers and exposes delegates to fetch a
 * connection, close the pool and limit reconnects per pool slot. The static constructor creates a
 * pool of 20 only in cloud mode, so outside it the pool field stays null. Once CloseAllConnections
 * has run, GetConnection returns null instead of asking the pool, so callers must check its
 * result.
 */
using BravaTia.Shared.Config;
using BravaTia.Shared.DI;
using StackExchange.Redis.MultiplexerPool;

namespace BravaTia.EUS.Orchestration.Services.Redis;

public static class RedisConnectionFactory
{
    /// <summary>
    /// Set only by CloseAllConnections and never cleared, so once closed the factory stays closed
    /// for the life of the process.
    /// </summary>
    private static bool _disposedAllConnections;
    private static IConnectionMultiplexerPool? _connectionMultiplexerPool;

    private static readonly IConfig Config = new Config();
    private static readonly int PoolSize = 20;
    private static readonly int MaxRetryCountPerConnection = 5;

    /// <summary>
    /// Built from config at type initialisation; connect, sync and async timeouts are all 15000
    /// milliseconds.
    /// </summary>
    private static readonly string RedisConnectionString = $"{Config.Redis.Server}," +
                                                           $"defaultDatabase={Config.Redis.DefaultDatabase}," +
                                                           $"connectTimeout=15000," +
                                                           $"syncTimeout=15000," +
                                                           $"asyncTimeout=15000";
    /// <summary>
    /// One error counter per pool slot, indexed by the connectionIndex given to CanReconnect; an
    /// index below 0 or of 20 or more throws.
    /// </summary>
    private static readonly int[] ErrorCountForConnections = new int[PoolSize];

    public static readonly Func<Task<IReconnectableConnectionMultiplexer>> GetConnection = async () =>
    {
        if (_disposedAllConnections)
        {
            return null!;
        }

        return await _connectionMultiplexerPool!.GetAsync();
    };

    public static readonly Func<Task> CloseAllConnections = () =>
    {
        _disposedAllConnections = true;
        return _connectionMultiplexerPool!.CloseAllAsync();
    };

    public static readonly Func<int, bool> CanReconnect = connectionIndex =>
    {
        // A slot allows 5 reconnects; the call after them returns false and starts the count
        // again, so a later error may reconnect the slot.
        if (Interlocked.Increment(ref ErrorCountForConnections[connectionIndex]) <= MaxRetryCountPerConnection)
            return true;
        // The reset is atomic, so another thread's increment on the same slot counts toward the
        // next round of five.
        Interlocked.Exchange(ref ErrorCountForConnections[connectionIndex], 0);
        return false;
    };

    static RedisConnectionFactory()
    {
        if (Config.IsCloudMode)
        {
            _connectionMultiplexerPool = ConnectionMultiplexerPoolFactory.Create(PoolSize, RedisConnectionString);
        }
    }
}
