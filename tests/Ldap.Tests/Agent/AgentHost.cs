using System.Diagnostics;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json.Nodes;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Service.Infrastructure;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Mvc.Testing;
using Quartz.Impl;
using ServiceProgram = BravaTia.Ldap.Service.Program;
using Xunit;

namespace Ldap.Tests.Agent;

/// <summary>
/// The LDAP Service's real host listening on a port of its own (kestrel.config in a temp folder with
/// copies of its shipped config files, a database made by its "create database" job), approved by
/// the BravaTia server stand-in; the agents run as processes (see <see cref="AgentProcess"/>) and
/// talk to it over HTTP. Admin holds the UI user's token.
/// </summary>
public sealed class AgentHost : IAsyncLifetime
{
    public static readonly string Root = typeof(AgentHost).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "RepoRoot").Value;
    private readonly string _customer = "agt" + Guid.NewGuid().ToString("N")[..8];
    public string Database => "ldap_db_" + _customer;
    private readonly string _dir = Directory.CreateTempSubdirectory("ldapagentsvc").FullName;
    private readonly string _previousDirectory = Environment.CurrentDirectory;
    private readonly WebApplicationFactory<global::Program> _standIn = new();
    private ServiceFactory _service;
    public readonly int Port = FreePort();
    public HttpClient Admin { get; private set; }
    /// <summary>The slapd test directory (scripts/services.d/slapd.sh) as a domain on the Service.</summary>
    public int SlapdDomainId { get; private set; }
    public IServiceProvider Services => _service.Services;

    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public async Task InitializeAsync()
    {
        _standIn.UseKestrel(o => o.Listen(IPAddress.Loopback, 0));
        _standIn.StartServer();
        var standInPort = new Uri(_standIn.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First()).Port;
        foreach (var file in new[] { "appsettings.json", "NLog.config", "kafka.json", "quartz.json" })
            File.Copy(Path.Combine(Root, "037_BravaTia", file), Path.Combine(_dir, file));
        var config = JsonNode.Parse(File.ReadAllText(Path.Combine(Root, "037_BravaTia", "BravaTia.Ldap.Service.config")));
        config["DbName"] = Database;
        config["JalderenServicePort"] = standInPort;
        File.WriteAllText(Path.Combine(_dir, "BravaTia.Ldap.Service.config"), config.ToJsonString());
        File.WriteAllText(Path.Combine(_dir, "kestrel.config"), $"{{\"Port\":{Port},\"UseSsl\":false}}");
        Environment.CurrentDirectory = _dir;
        // The Service keeps its security mode in the process-wide cache: start from an empty one, as a new process does.
        CacheHelper.InitCache();

        _service = new ServiceFactory(_dir);
        _service.UseKestrel();
        _service.StartServer();
        Admin = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{Port}/") };
        Assert.Equal(HttpStatusCode.NoContent, (await Admin.PostAsJsonAsync("api/system/upgrade", new { CustomerName = _customer })).StatusCode);
        var token = await Json(await Admin.PostAsJsonAsync("api/auth", new { UserName = "admin", Password = "admin" }));
        Admin.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (string)token["token"]);
        Assert.Equal(HttpStatusCode.OK, (await Admin.PatchAsJsonAsync("api/system/config/general", new
        {
            JalderenServiceHost = "http://127.0.0.1", JalderenServicePort = standInPort, LdapServiceHost = "http://127.0.0.1", Kestrel = new { Port, UseSsl = false }
        })).StatusCode);
        SlapdDomainId = await Create("api/admin/domains", new { DomainName = "127.0.0.1", UserName = "cn=admin,dc=bravatia,dc=test", Password = "bravatia", Type = 2, Port = 389 });
    }

    public static async Task<JsonNode> Json(HttpResponseMessage response)
    {
        var text = await response.Content.ReadAsStringAsync();
        return text.Length == 0 ? null : JsonNode.Parse(text);
    }

    public async Task<JsonNode> Get(string path) => await Json(await Admin.GetAsync(path));

    public async Task<int> Create(string path, object body)
    {
        var response = await Admin.PostAsJsonAsync(path, body);
        var text = await response.Content.ReadAsStringAsync();
        return int.TryParse(text, out var id) ? id : throw new InvalidOperationException($"{path}: {(int)response.StatusCode} {text}");
    }

    /// <summary>An agent registered through the agent API, as the agent's first start does; returns its id.</summary>
    public async Task<int> RegisterAgent(string name) =>
        (int)(await Json(await Admin.PostAsJsonAsync("api/agent/config", new { AgentName = name, RequestIntervalSec = 5, LdapServiceHost = "127.0.0.1", LdapServicePort = Port, LogLevel = "Info" })))["newObjectId"];

    /// <summary>The names of the entities the Service stored, once one named <paramref name="name"/> is among them.</summary>
    public async Task<string[]> Entities(string name)
    {
        string[] names = [];
        await Eventually(async () => (names = (await Get("api/admin/entities?pageSize=500"))["items"]!.AsArray().Select(e => (string)e!["name"]).ToArray()).Contains(name), 180);
        return names;
    }

    /// <summary>Waits up to <paramref name="seconds"/> s for the condition.</summary>
    public static async Task<bool> Eventually(Func<Task<bool>> condition, int seconds = 60)
    {
        for (var end = DateTime.UtcNow.AddSeconds(seconds); DateTime.UtcNow < end; await Task.Delay(500))
            if (await condition()) return true;
        return false;
    }

    public async Task DisposeAsync()
    {
        await Admin.DeleteAsync("api/system/db?customerName=" + _customer);
        // The Service's schedulers outlive its host; they stop with it here.
        foreach (var scheduler in SchedulerRepository.Instance.LookupAll())
            await scheduler.Shutdown();
        await _service.DisposeAsync();
        await _standIn.DisposeAsync();
        Environment.CurrentDirectory = _previousDirectory;
        CacheHelper.InitCache();
        Directory.Delete(_dir, true);
    }

    /// <summary>The Service's own web host builder, as it runs on Linux, from the temp folder.</summary>
    private sealed class ServiceFactory(string dir) : WebApplicationFactory<ServiceProgram>
    {
        protected override IWebHostBuilder CreateWebHostBuilder() =>
            ServiceProgram.CreateWebHostBuilder(Array.Empty<string>(), new LdapServiceConfigFactory(), new LdapServiceConfigPath());

        protected override void ConfigureWebHost(IWebHostBuilder builder) => builder.UseContentRoot(dir).UseEnvironment("Production");
    }
}

[CollectionDefinition(Name, DisableParallelization = true)]
public class AgentCollection : ICollectionFixture<AgentHost>
{
    public const string Name = "LDAP Agent";
}

/// <summary>
/// The agent program started as its users start it: its binaries (from this test's output folder)
/// in a folder of their own with its shipped appsettings.json and NLog.config, an agent config
/// pointing at the Service and a kestrel.config with a port of its own.
/// </summary>
public sealed class AgentProcess : IDisposable
{
    public readonly string Dir = Directory.CreateTempSubdirectory("ldapagent").FullName;
    public readonly int UiPort = AgentHost.FreePort();
    private readonly Process _process;

    public AgentProcess(int servicePort, int agentId = 0)
    {
        var bin = AppContext.BaseDirectory;
        foreach (var file in Directory.GetFiles(bin).Where(f => !f.EndsWith(".json") && !f.EndsWith(".config") && !f.EndsWith("BravaTia.Ldap.Agent.dll")))
            File.CreateSymbolicLink(Path.Combine(Dir, Path.GetFileName(file)), file);
        foreach (var dir in new[] { "runtimes", "syncSettings" })
            Directory.CreateSymbolicLink(Path.Combine(Dir, dir), Path.Combine(bin, dir));
        File.CreateSymbolicLink(Path.Combine(Dir, "credentials.json"), Path.Combine(bin, "credentials.json"));
        foreach (var file in new[] { "BravaTia.Ldap.Agent.dll", "BravaTia.Ldap.Agent.deps.json", "BravaTia.Ldap.Agent.runtimeconfig.json" })
            File.Copy(Path.Combine(bin, file), Path.Combine(Dir, file));
        File.Copy(Path.Combine(AgentHost.Root, "043_BravaTiaLdapAgent", "NLog.config"), Path.Combine(Dir, "NLog.config"));
        var settings = JsonNode.Parse(File.ReadAllText(Path.Combine(AgentHost.Root, "043_BravaTiaLdapAgent", "appsettings.json")));
        settings["Settings"]!["LdapCheckIntervalSec"] = "5";
        settings["Settings"]!["SyncNowMonitoringJobIntervalSec"] = "5";
        File.WriteAllText(Path.Combine(Dir, "appsettings.json"), settings.ToJsonString());
        var config = JsonNode.Parse(File.ReadAllText(Path.Combine(AgentHost.Root, "043_BravaTiaLdapAgent", "ldapAgentConfig.json")));
        config["AgentId"] = agentId;
        config["Status"] = agentId == 0 ? 0 : 2;
        config["AgentName"] = "agent" + UiPort;
        config["RequestIntervalSec"] = 5;
        config["LdapServicePort"] = servicePort;
        File.WriteAllText(Path.Combine(Dir, "ldapAgentConfig.json"), config.ToJsonString());
        File.WriteAllText(Path.Combine(Dir, "kestrel.config"), $"{{\"Port\":{UiPort},\"UseSsl\":false}}");
        _process = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(Dir, "BravaTia.Ldap.Agent.dll"))
        {
            WorkingDirectory = Dir, RedirectStandardOutput = true, RedirectStandardError = true
        });
        _process!.BeginOutputReadLine();
        _process.BeginErrorReadLine();
    }

    public HttpClient Ui => new() { BaseAddress = new Uri($"http://127.0.0.1:{UiPort}/") };

    /// <summary>The agent config file as the agent last saved it (null while it is being written).</summary>
    public JsonNode Config
    {
        get
        {
            try { return JsonNode.Parse(File.ReadAllText(Path.Combine(Dir, "ldapAgentConfig.json"))); }
            catch (Exception) { return null; }
        }
    }

    public string Log => string.Concat(Directory.GetFiles(Path.Combine(Dir, "logs")).Select(File.ReadAllText));

    public void Dispose()
    {
        _process.Kill(true);
        _process.WaitForExit();
        Directory.Delete(Dir, true);
    }
}
