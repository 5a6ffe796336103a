using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Reflection;
using System.Text.Json.Nodes;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Service.Infrastructure;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Quartz.Impl;
using Xunit;
using ServiceProgram = BravaTia.Ldap.Service.Program;

namespace Ldap.Tests.Service;

/// <summary>
/// The LDAP Service's real host (its Program, Startup and DiBinder), started from a temp folder that
/// holds copies of its shipped config files (the Service reads them from the working directory), on a
/// MariaDB database made by its own "create database" job and dropped by its "delete database" job,
/// talking to the BravaTia server stand-in on a free port. Approved by the stand-in at start, as the
/// admin's general-config save does; the agent's token is on Client. The Service reads appsettings.json
/// from its binaries' folder, which this test output shares with the agent: the Service's copy stands
/// there while this collection runs (alone, after the others).
/// </summary>
public class ServiceHost : IAsyncLifetime
{
    private static readonly string Root = typeof(ServiceHost).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "RepoRoot").Value;
    public readonly string Customer = "svc" + Guid.NewGuid().ToString("N")[..8];
    public readonly string Dir = Directory.CreateTempSubdirectory("ldapsvc").FullName;
    private static readonly string BinSettings = Path.Combine(AppContext.BaseDirectory, "appsettings.json");
    private readonly string _binSettings = File.Exists(BinSettings) ? File.ReadAllText(BinSettings) : null;
    private readonly WebApplicationFactory<global::Program> _server = new();
    private ServiceFactory _service;
    public string ServerUrl { get; private set; }
    public HttpClient Client { get; private set; }
    public HttpClient Anonymous { get; private set; }
    public IServiceProvider Services => _service.Services;

    /// <summary>SaaS mode: the customers come from the cloud portal (stand-in), approval from the config file.</summary>
    protected virtual bool Saas => false;

    public async Task InitializeAsync()
    {
        // Started from the test binaries' folder with an empty process-wide cache, as a new process
        // is (the cache holds the Service's security mode and its session factories).
        Environment.CurrentDirectory = AppContext.BaseDirectory;
        CacheHelper.InitCache();
        _server.UseKestrel(o => o.Listen(IPAddress.Loopback, 0));
        _server.StartServer();
        ServerUrl = _server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        var port = new Uri(ServerUrl).Port;

        foreach (var file in new[] { "NLog.config", "kafka.json", "quartz.json" })
            File.Copy(Path.Combine(Root, "037_BravaTia", file), Path.Combine(Dir, file));
        var settings = JsonNode.Parse(File.ReadAllText(Path.Combine(Root, "037_BravaTia", "appsettings.json")));
        if (Saas)
        {
            settings["Settings"]["SaasMode"] = "true";
            settings["Settings"]["CloudCreateResourceJobSeconds"] = "1";
            settings["Settings"]["SaasApiUrl"] = ServerUrl + "/";
            settings["Auth"]["Authority"] = ServerUrl;
        }
        File.WriteAllText(Path.Combine(Dir, "appsettings.json"), settings.ToJsonString());
        var config = JsonNode.Parse(File.ReadAllText(Path.Combine(Root, "037_BravaTia", "BravaTia.Ldap.Service.config")));
        config["DbName"] = "ldap_db_" + Customer;
        config["JalderenServicePort"] = port;
        config["LdapServiceApproved"] = Saas;
        File.WriteAllText(Path.Combine(Dir, "BravaTia.Ldap.Service.config"), config.ToJsonString());
        Environment.CurrentDirectory = Dir;
        File.Copy(Path.Combine(Dir, "appsettings.json"), BinSettings, true);

        _service = new ServiceFactory(Dir);
        Anonymous = _service.CreateClient();
        var token = await (await Anonymous.PostAsJsonAsync("api/auth", new { UserName = "agent", Password = "agent" })).Content.ReadFromJsonAsync<JsonNode>();
        Client = _service.CreateClient();
        Client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(Saas ? "saas" : "Bearer", (string)token["token"]);
        if (Saas)
            return;
        Assert.Equal(HttpStatusCode.NoContent, (await Anonymous.PostAsJsonAsync("api/system/upgrade", new { CustomerName = Customer })).StatusCode);
        var approve = await Client.PatchAsJsonAsync("api/system/config/general", General(port));
        Assert.Equal(HttpStatusCode.OK, approve.StatusCode);
    }

    public static object General(int port) => new
    {
        JalderenServiceHost = "http://127.0.0.1", JalderenServicePort = port, LdapServiceHost = "http://127.0.0.1",
        Kestrel = new { Port = 8080, UseSsl = false }
    };

    public async Task<JsonNode> Json(HttpResponseMessage response)
    {
        var text = await response.Content.ReadAsStringAsync();
        return text.Length == 0 ? null : JsonNode.Parse(text);
    }

    public async Task<JsonNode> Get(string path) => await Json(await Client.GetAsync(path));

    public async Task<JsonNode> Post(string path, object body) => await Json(await Client.PostAsJsonAsync(path, body));

    public async Task<JsonNode> StandIn() => JsonNode.Parse(await new HttpClient().GetStringAsync(ServerUrl + "/stand-in/ldap"));

    /// <summary>A new agent (registered through the agent API), domain and sync definition; returns their ids.</summary>
    public async Task<(int Agent, int Domain, int SyncDef)> NewSync(string name)
    {
        var agent = (int)(await Post("api/agent/config", new { AgentName = name, RequestIntervalSec = 30, LdapServiceHost = "127.0.0.1", LdapServicePort = 8080, LogLevel = "Info" }))["newObjectId"];
        var domain = await Client.PostAsJsonAsync("api/admin/domains", new { DomainName = "ldap://" + name, UserName = "cn=admin,dc=example,dc=org", Password = "admin", Type = 2, Port = 389 });
        var domainId = int.Parse(await domain.Content.ReadAsStringAsync());
        var syncDef = await Client.PostAsJsonAsync("api/admin/syncDef", new
        {
            DomainId = domainId, AgentId = agent, Name = name, StartNodePath = "dc=example,dc=org", ObjectNameAttribute = "uid", Enabled = true,
            Cycle = new { Type = 0, Intervals = new[] { new { StartTimeHours = 1, StartTimeMinutes = 0, IntervalHours = 1, WeekDay = 1 } } }
        });
        return (agent, domainId, int.Parse(await syncDef.Content.ReadAsStringAsync()));
    }

    /// <summary>Waits up to 30 s for the condition.</summary>
    public static async Task<bool> Eventually(Func<Task<bool>> condition)
    {
        for (var i = 0; i < 60; i++)
        {
            if (await condition()) return true;
            await Task.Delay(500);
        }
        return false;
    }

    public async Task DisposeAsync()
    {
        try
        {
            if (!Saas && Anonymous != null)
                await Anonymous.DeleteAsync("api/system/db?customerName=" + Customer);
            // The Service's schedulers outlive its host; they stop with it here.
            foreach (var scheduler in SchedulerRepository.Instance.LookupAll())
                await scheduler.Shutdown();
            if (_service != null)
                await _service.DisposeAsync();
            await _server.DisposeAsync();
        }
        finally
        {
            Environment.CurrentDirectory = AppContext.BaseDirectory;
            if (_binSettings != null) File.WriteAllText(BinSettings, _binSettings);
            CacheHelper.InitCache();
            Directory.Delete(Dir, true);
        }
    }

    /// <summary>The Service's own web host builder, run as it runs on Linux (Production), from the temp folder.</summary>
    private sealed class ServiceFactory(string dir) : WebApplicationFactory<ServiceProgram>
    {
        protected override IWebHostBuilder CreateWebHostBuilder() =>
            ServiceProgram.CreateWebHostBuilder(Array.Empty<string>(), new LdapServiceConfigFactory(), new LdapServiceConfigPath())
                .UseSetting("TEST_CONTENTROOT_BRAVATIA_LDAP_SERVICE", dir);

        protected override void ConfigureWebHost(IWebHostBuilder builder) => builder.UseContentRoot(dir).UseEnvironment("Production");
    }
}

[CollectionDefinition(Name, DisableParallelization = true)]
public class ServiceCollection : ICollectionFixture<ServiceHost>
{
    public const string Name = "LDAP Service";
}

/// <summary>The Service's host in SaaS mode.</summary>
public sealed class SaasServiceHost : ServiceHost
{
    protected override bool Saas => true;
}

[CollectionDefinition(Name, DisableParallelization = true)]
public class SaasCollection : ICollectionFixture<SaasServiceHost>
{
    public const string Name = "LDAP Service, SaaS mode";
}
