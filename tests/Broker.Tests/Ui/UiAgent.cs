using System.Net;
using System.Net.Sockets;
using BrokerHub;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Xunit;

// The agent's hosts keep their database under the test output and Hangfire's storage in a static:
// one host at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Broker.Tests.Ui;

[CollectionDefinition(UiAgent.Collection)]
public class UiAgentCollection : ICollectionFixture<UiAgent>;

/// <summary>
/// The agent's own host listening on a free local port (the UI's services call it over HTTP), with a
/// fresh database, and the BrokerHub stand-in (also serving the vendor endpoints) on another.
/// </summary>
public sealed class UiAgent : IAsyncLifetime
{
    public const string Collection = "ui";
    private WebApplication _hub;
    private WebApplicationFactory<Program> _agent;

    public string HubUrl { get; private set; }
    public string BaseUrl { get; private set; }

    public async Task InitializeAsync()
    {
        _hub = BrokerHubApp.Build(["--urls", "http://127.0.0.1:0"]);
        await _hub.StartAsync();
        HubUrl = _hub.Urls.First();

        if (Directory.Exists(Path.Combine(AppContext.BaseDirectory, "DB")))
            Directory.Delete(Path.Combine(AppContext.BaseDirectory, "DB"), true);
        var port = FreePort();
        Environment.SetEnvironmentVariable("Kestrel__Port", port.ToString());
        _agent = new WebApplicationFactory<Program>().WithWebHostBuilder(b => b.ConfigureAppConfiguration((_, c) =>
            c.AddInMemoryCollection(new Dictionary<string, string> { ["Plugins:VendorEndpoint"] = HubUrl + "/vendor" })));
        _agent.UseKestrel();
        _agent.StartServer();
        Environment.SetEnvironmentVariable("Kestrel__Port", null);
        BaseUrl = $"http://127.0.0.1:{port}";
    }

    public async Task DisposeAsync()
    {
        await _agent.DisposeAsync();
        await _hub.DisposeAsync();
    }

    private static int FreePort()
    {
        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }
}
