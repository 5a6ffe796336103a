/*
 * Starts three hosts that the tests share. The global::Program and ServiceNowStandIn hosts come up
 * first on Kestrel, because the rewritten settings must carry the first host's address. Then the
 * service under test starts from a temp folder holding an edited copy of its shipped
 * appsettings.json, a kettle.properties copy and KETTLE_HOME. Tests call the service through
 * Client and inspect what the other two hosts received through Server and ServiceNow.
 */
using System.Net;
using System.Reflection;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using BravaTiaServer.ExtPlatform;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using ServiceNowStandIn;

namespace ExtPlatform.Tests;

/// <summary>
/// The External Platform Service's real host on Kestrel, started from a copy of its shipped
/// appsettings.json (in a temp folder that is its content root and KETTLE_HOME), with the BravaTia
/// server stand-in, the ServiceNow stand-in on 127.0.0.1:80 and the Kettle ETL stand-in script.
/// </summary>
public sealed class ExtPlatformHost : IAsyncLifetime
{
    /// <summary>
    /// Read from the assembly's metadata; Single throws unless exactly one RepoRoot entry exists.
    /// </summary>
    public static readonly string Root = typeof(ExtPlatformHost).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
        .Single(a => a.Key == "RepoRoot").Value;
    /// <summary>
    /// A new folder per fixture instance; it is the service's content root and KETTLE_HOME, and
    /// disposal deletes it.
    /// </summary>
    public readonly string Dir = Directory.CreateTempSubdirectory("extplat").FullName;
    private readonly WebApplicationFactory<global::Program> _server = new();
    private readonly WebApplicationFactory<ServiceNowStandIn.Program> _serviceNow = new();
    private ServiceFactory _service;
    public HttpClient Client { get; private set; }
    public string ServiceUrl { get; private set; }
    public ExtPlatformStore Server => _server.Services.GetRequiredService<ExtPlatformStore>();
    public ServiceNowStore ServiceNow => _serviceNow.Services.GetRequiredService<ServiceNowStore>();
    public string Settings => Path.Combine(Dir, "appsettings.json");
    public string KettleProperties => Path.Combine(Dir, ".kettle", "kettle.properties");

    public Task InitializeAsync()
    {
        // Port 0 lets the OS pick a free port, so the real address can only be read back from the
        // server features after StartServer.
        _server.UseKestrel(o => o.Listen(IPAddress.Loopback, 0));
        _server.StartServer();
        var serverUrl = _server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        _serviceNow.UseKestrel(o => o.Listen(IPAddress.Loopback, 80));
        _serviceNow.StartServer();

        // Binding port 0 and stopping again yields a free port number that the service's Kestrel
        // endpoint can then take; the keep-alive test expects this exact URL back.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        ServiceUrl = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var settings = JsonNode.Parse(File.ReadAllText(Path.Combine(Root, "035_BravaTiaExtPlatformService", "appsettings.json")));
        settings["Kestrel"]["Endpoints"]["Http"]["Url"] = ServiceUrl;
        settings["Auth"]["Authority"] = serverUrl;
        var config = settings["Config"];
        config["JalderenApiUrl"] = serverUrl + "/";
        // One second keeps keep-alive messages well inside the 30 s that Eventually waits.
        config["KeepAliveRunIntervalSec"] = 1;
        config["KettlePropertiesFile"] = KettleProperties;
        config["EtlCommandFilePath"] = Path.Combine(Root, "stubs", "KettleEtl", "run-etl.sh");
        config["EtlLogFilePath"] = Path.Combine(Dir, "logs");
        File.WriteAllText(Settings, settings.ToJsonString());
        Directory.CreateDirectory(Path.Combine(Dir, ".kettle"));
        File.Copy(Path.Combine(Root, "stubs", "KettleEtl", "kettle.properties"), KettleProperties);
        // This is process-wide and must be set before the service starts; it stays set for every
        // later test in this process.
        Environment.SetEnvironmentVariable("KETTLE_HOME", Dir);

        // Starting after the settings file is written matters, because the service reads its
        // configuration, including the Kestrel endpoint set to ServiceUrl, from this content root
        // at start.
        _service = new ServiceFactory(Dir);
        _service.UseKestrel();
        _service.StartServer();
        Client = new HttpClient { BaseAddress = new Uri(ServiceUrl) };
        return Task.CompletedTask;
    }

    /// <summary>
    /// Reads the body whatever the status code, so JSON error answers can be asserted; a body that
    /// is not JSON makes Parse throw.
    /// </summary>
    public async Task<JsonNode> PostAsync(string path, object body) =>
        JsonNode.Parse(await (await Client.PostAsJsonAsync(path, body)).Content.ReadAsStringAsync());

    /// <summary>
    /// GetStringAsync throws on a non-success status, unlike PostAsync.
    /// </summary>
    public async Task<JsonNode> GetAsync(string path) => JsonNode.Parse(await Client.GetStringAsync(path));

    /// <summary>
    /// These admin/admin and bravatia/secret values are the ones the connection tests treat as
    /// correct; the URL resolves to the port 80 host.
    /// </summary>
    public Task SetServiceNowCredentials(string method = "Basic") => PostAsync("api/servicenowconnector/setconfiguration",
        new { ServiceNowUrl = "http://127.0.0.1", AuthenticationMethod = method, UserName = "admin", Password = "admin", ClientId = "bravatia", ClientSecret = "secret" });

    /// <summary>Waits up to 30 s for the condition.</summary>
    public static Task<bool> Eventually(Func<bool> condition) => Eventually(() => Task.FromResult(condition()));

    /// <summary>
    /// Polls every 100 ms up to 300 times, about 30 s, then evaluates once more and returns that
    /// last result, so the condition runs even after it already held.
    /// </summary>
    public static async Task<bool> Eventually(Func<Task<bool>> condition)
    {
        for (var i = 0; i < 300 && !await condition(); i++)
            await Task.Delay(100);
        return await condition();
    }

    /// <summary>
    /// The service goes first because it calls the other two hosts; the folder can only be deleted
    /// once the service using it as content root has stopped.
    /// </summary>
    public async Task DisposeAsync()
    {
        Client?.Dispose();
        await _service.DisposeAsync();
        await _serviceNow.DisposeAsync();
        await _server.DisposeAsync();
        Directory.Delete(Dir, true);
    }

    /// <summary>
    /// Swaps in the temp folder as content root, so the edited appsettings.json is the one loaded.
    /// </summary>
    private sealed class ServiceFactory(string contentRoot) : WebApplicationFactory<BravaTia.ExtPlatformService.Program>
    {
        protected override void ConfigureWebHost(IWebHostBuilder builder) => builder.UseContentRoot(contentRoot);
    }
}

/// <summary>
/// xUnit builds one ExtPlatformHost for every class in this collection and runs them one at a time,
/// so hosts, settings and recorded messages carry over between tests.
/// </summary>
[CollectionDefinition("ExtPlatform")]
public class ExtPlatformCollection : ICollectionFixture<ExtPlatformHost>
{
}
