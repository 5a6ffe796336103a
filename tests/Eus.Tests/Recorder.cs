/*
 * Turns hub messages into awaitable results: each message name gets one completion source, the
 * handler completes it and Next awaits and then removes it. Only the first message of a name is
 * kept until Next takes it; any more before then are dropped by TrySetResult, and a message that
 * came before Next was called is still returned.
 */
using System.Collections.Concurrent;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json.Linq;

namespace Eus.Tests;

/// <summary>Records what a hub client receives and waits for a message by name.</summary>
public sealed class Recorder
{
    private readonly ConcurrentDictionary<string, TaskCompletionSource<JToken>> _received = new();
    /// <summary>
    /// RunContinuationsAsynchronously keeps the awaiting test from running on the SignalR thread
    /// that delivered the message.
    /// </summary>
    private TaskCompletionSource<JToken> Slot(string name) => _received.GetOrAdd(name, _ => new(TaskCreationOptions.RunContinuationsAsynchronously));

    public Recorder(HubConnection connection, params string[] names)
    {
        // "Name()" for a message without arguments
        foreach (var name in names)
            if (name.EndsWith("()"))
                connection.On(name[..^2], () => Slot(name[..^2]).TrySetResult(JValue.CreateNull()));
            else
                connection.On<JToken>(name, value => Slot(name).TrySetResult(value));
    }

    public async Task<JToken> Next(string name)
    {
        // Waits at most 15 s and throws a TimeoutException if nothing arrives; the slot is removed
        // only after success, so the next call waits for a new message.
        var value = await Slot(name).Task.WaitAsync(TimeSpan.FromSeconds(15));
        _received.TryRemove(name, out _);
        return value;
    }
}
