using BravaTia.Shared.Config;
using BravaTia.Shared.DI;
using StackExchange.Redis.MultiplexerPool;

namespace BravaTia.EUS.Orchestration.Services.Redis;

public static class RedisConnectionFactory
{
    private static bool _disposedAllConnections;
    private static IConnectionMultiplexerPool? _connectionMultiplexerPool;

    /// <summary>
    /// The static Config is built here, separately from injected configuration, because the static
    /// constructor runs before any injection.
    /// </summary>
    private static readonly IConfig Config = new Config();
    private static readonly int PoolSize = 20;
    private static readonly int MaxRetryCountPerConnection = 5;

    private static readonly string RedisConnectionString = $"{Config.Redis.Server}," +
                                                           $"defaultDatabase={Config.Redis.DefaultDatabase}," +
                                                           $"connectTimeout=15000," +
                                                           $"syncTimeout=15000," +
                                                           $"asyncTimeout=15000";
    /// <summary>
    /// Each pool slot has its own error counter; CanReconnect expects an index from 0 to PoolSize -
    /// 1 and throws outside that range.
    /// </summary>
    private static readonly int[] ErrorCountForConnections = new int[PoolSize];

    public static readonly Func<Task<IReconnectableConnectionMultiplexer>> GetConnection = async () =>
    {
        // After CloseAllConnections this returns null instead of a connection, and callers that
        // dereference the result will throw.
        if (_disposedAllConnections)
        {
            return null!;
        }

        // The pool exists only in cloud mode; calling this outside cloud mode throws on the null
        // pool.
        return await _connectionMultiplexerPool!.GetAsync();
    };

    public static readonly Func<Task> CloseAllConnections = () =>
    {
        _disposedAllConnections = true;
        return _connectionMultiplexerPool!.CloseAllAsync();
    };

    public static readonly Func<int, bool> CanReconnect = connectionIndex =>
    {
        // The counter is never reset and the increment is not atomic, so a slot allows 5
        // reconnects in total: the sixth call returns false.
        ErrorCountForConnections[connectionIndex] += 1;
        return ErrorCountForConnections[connectionIndex] <= MaxRetryCountPerConnection;
    };

    static RedisConnectionFactory()
    {
        if (Config.IsCloudMode)
        {
            _connectionMultiplexerPool = ConnectionMultiplexerPoolFactory.Create(PoolSize, RedisConnectionString);
        }
    }
}
