// Stand-in for the StackExchange.Redis.MultiplexerPool package (not served): keeps poolSize
// ConnectionMultiplexers over StackExchange.Redis, made on first use, and hands them out in turn.
using System.Threading;
using System.Threading.Tasks;

namespace StackExchange.Redis.MultiplexerPool
{
    public interface IReconnectableConnectionMultiplexer
    {
        IConnectionMultiplexer Connection { get; }
        int ConnectionIndex { get; }
        Task ReconnectAsync();
    }

    public interface IConnectionMultiplexerPool
    {
        Task<IReconnectableConnectionMultiplexer> GetAsync();
        Task CloseAllAsync();
    }

    public static class ConnectionMultiplexerPoolFactory
    {
        public static IConnectionMultiplexerPool Create(int poolSize, string configuration) =>
            new ConnectionMultiplexerPool(poolSize, configuration);
    }

    internal sealed class ConnectionMultiplexerPool : IConnectionMultiplexerPool
    {
        private readonly string _configuration;
        private readonly Slot[] _slots;
        private int _next = -1;

        public ConnectionMultiplexerPool(int poolSize, string configuration)
        {
            _configuration = configuration;
            _slots = new Slot[poolSize];
            for (var i = 0; i < poolSize; i++)
                _slots[i] = new Slot(this, i);
        }

        public async Task<IReconnectableConnectionMultiplexer> GetAsync()
        {
            var slot = _slots[(int)((uint)Interlocked.Increment(ref _next) % (uint)_slots.Length)];
            await slot.EnsureConnectedAsync();
            return slot;
        }

        public async Task CloseAllAsync()
        {
            foreach (var slot in _slots)
                if (slot.Multiplexer != null)
                    await slot.Multiplexer.CloseAsync();
        }

        private sealed class Slot(ConnectionMultiplexerPool pool, int index) : IReconnectableConnectionMultiplexer
        {
            private readonly SemaphoreSlim _lock = new(1, 1);
            public ConnectionMultiplexer? Multiplexer;

            public IConnectionMultiplexer Connection => Multiplexer!;
            public int ConnectionIndex => index;

            public async Task EnsureConnectedAsync()
            {
                if (Multiplexer != null) return;
                await _lock.WaitAsync();
                try { Multiplexer ??= await ConnectionMultiplexer.ConnectAsync(pool._configuration); }
                finally { _lock.Release(); }
            }

            public async Task ReconnectAsync()
            {
                await _lock.WaitAsync();
                try
                {
                    var old = Multiplexer;
                    Multiplexer = await ConnectionMultiplexer.ConnectAsync(pool._configuration);
                    if (old != null) await old.CloseAsync();
                }
                finally { _lock.Release(); }
            }
        }
    }
}
