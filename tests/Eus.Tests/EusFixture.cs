/*
 * Starts the external processes the EUS tests talk to, shares them across every class in the "eus"
 * collection, and stops them at the end. InitializeAsync starts the identity server, the web-push
 * endpoint and the on-premises EUS, each only if its probe URL doesn't already answer, then keeps
 * re-probing the server in the background so it is restarted if it goes away. StartSecured and
 * StartCloud start further EUS instances on request, each from a copied folder with patched
 * settings. The helpers fetch tokens, send requests with a username header and open SignalR
 * connections. DisposeAsync stops the loop, restores settings.json and kills every process this
 * fixture started.
 */
using System.Diagnostics;
using System.Net.Http.Headers;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Eus.Tests;

/// <summary>
/// Every class marked [Collection("eus")] shares one EusFixture instance, and xUnit runs the
/// classes of a collection one after another, so the processes start once.
/// </summary>
[CollectionDefinition("eus")]
public class EusCollection : ICollectionFixture<EusFixture> { }

/// <summary>
/// Starts, from this output folder, the BravaTia server stand-in (5100) and the web-push endpoint (5600)
/// unless they already answer, and EUS as its users run it (--console): on premises on 5400, and on
/// demand on premises with security on (5403) and two cloud-mode instances sharing Redis (5401, 5402).
/// </summary>
public class EusFixture : IAsyncLifetime
{
    public const string Server = "http://127.0.0.1:5100", OnPrem = "http://127.0.0.1:5400", Secured = "http://127.0.0.1:5403",
        CloudA = "http://127.0.0.1:5401", CloudB = "http://127.0.0.1:5402", PushEndpoint = "http://127.0.0.1:5600/push/";
    private static readonly string Bin = AppContext.BaseDirectory;
    private readonly List<Process> _processes = new();
    /// <summary>
    /// The original settings text is read once: copies are patched from it, and it is written back
    /// on dispose, since tests change settings.json through the API.
    /// </summary>
    private readonly string _settings = File.ReadAllText(Path.Combine(Bin, "settings.json"));
    /// <summary>
    /// The two start tasks are cached so that repeated calls await the same start.
    /// </summary>
    private Task _secured, _cloud, _watch;
    private readonly CancellationTokenSource _stop = new();
    public HttpClient Http { get; } = new();

    public async Task InitializeAsync()
    {
        // Each Start waits until its probe answers or gives up, so these three come up one after
        // another.
        await Start("BravaTiaServer.dll", Bin, Server + "/.well-known/openid-configuration", "--urls", Server);
        await Start("WebPushEndpoint.dll", Bin, PushEndpoint + "x", "--urls", "http://127.0.0.1:5600");
        await Start("BravaTia.EUS.dll", Bin, OnPrem + "/Info", "--console");
        // other test projects may start and stop their own copy of the stand-in server on the same port
        _watch = Task.Run(async () =>
        {
            while (!_stop.IsCancellationRequested)
            {
                await Start("BravaTiaServer.dll", Bin, Server + "/.well-known/openid-configuration", "--urls", Server);
                await Task.Delay(1000);
            }
        });
    }

    /// <summary>
    /// ??= starts the secured copy on the first call only; later calls get the same task back, even
    /// if it faulted.
    /// </summary>
    public Task StartSecured() => _secured ??= StartCopy(Secured, s => s["security"]!["enabled"] = true);

    /// <summary>
    /// Both cloud instances get the same settings change and start in parallel.
    /// </summary>
    public Task StartCloud() => _cloud ??= Task.WhenAll(new[] { CloudA, CloudB }.Select(url => StartCopy(url, s =>
    {
        s["cloudLocation"] = Server + "/eu.bravatia.com";
        s["security"]!["usePkceFlow"] = true;
    })));

    /// <summary>EUS reads settings.json next to its binaries, so each further instance runs from a copy of them.</summary>
    private async Task StartCopy(string url, Action<JsonNode> change)
    {
        // One folder per port under the temp path, deleted first so no files from an earlier run
        // remain.
        var dir = Path.Combine(Path.GetTempPath(), "eus-tests-" + new Uri(url).Port);
        if (Directory.Exists(dir)) Directory.Delete(dir, true);
        // The data and logs folders are left out, so a copy starts without the on-premises
        // instance's state.
        foreach (var file in Directory.GetFiles(Bin, "*", SearchOption.AllDirectories).Where(f => !f.Contains("/data/") && !f.Contains("/logs/")))
        {
            var target = Path.Combine(dir, Path.GetRelativePath(Bin, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            File.Copy(file, target);
        }
        var settings = JsonNode.Parse(_settings)!;
        // The port comes from the URL, so each copy listens where its probe will look.
        settings["general"]!["port"] = new Uri(url).Port;
        change(settings);
        File.WriteAllText(Path.Combine(dir, "settings.json"), settings.ToJsonString());
        await Start("BravaTia.EUS.dll", dir, url + "/Info", "--console");
    }

    private async Task Start(string dll, string workingDirectory, string probe, params string[] args)
    {
        // A process already answering is reused but never added to _processes, so dispose doesn't
        // kill it.
        if (await Answers(probe)) return;
        var info = new ProcessStartInfo("dotnet") { WorkingDirectory = workingDirectory, RedirectStandardOutput = true, RedirectStandardError = true };
        info.ArgumentList.Add(Path.Combine(workingDirectory, dll));
        foreach (var a in args) info.ArgumentList.Add(a);
        var process = Process.Start(info)!;
        process.OutputDataReceived += (_, _) => { };
        process.ErrorDataReceived += (_, _) => { };
        // Both redirected streams are read and thrown away so the child's output pipes never fill
        // and stall it.
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        // The lock is needed because the watch loop and tests can call Start at the same time.
        lock (_processes) _processes.Add(process);
        // Waits up to 120 × 500 ms, about 60 s, then returns even if the probe never answered;
        // later requests then fail in the test.
        for (var i = 0; i < 120 && !await Answers(probe); i++)
            await Task.Delay(500);
    }

    private async Task<bool> Answers(string url)
    {
        // A non-success status counts as not up, and a refused connection raises
        // HttpRequestException, which also gives false.
        try { return (await Http.GetAsync(url)).IsSuccessStatusCode; }
        catch (HttpRequestException) { return false; }
    }

    /// <summary>
    /// Asks the server for a client-credentials token carrying the customer and username, and
    /// returns its access_token field.
    /// </summary>
    public async Task<string> Token(string customer, string user = "alice")
    {
        var response = await Http.PostAsync(Server + "/connect/token", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["grant_type"] = "client_credentials", ["client_id"] = "bravatia.personaldashboard", ["username"] = user,
            ["scope"] = "bravatia.eus.api bravatia.server.scope", ["client_customer_name"] = customer
        }));
        return (string)JsonNode.Parse(await response.Content.ReadAsStringAsync())!["access_token"];
    }

    /// <summary>
    /// The username header goes on every request; the bearer header is added only when a token is
    /// given.
    /// </summary>
    public async Task<HttpResponseMessage> Send(HttpMethod method, string url, string username = "alice", HttpContent content = null, string token = null)
    {
        var request = new HttpRequestMessage(method, url) { Content = content };
        request.Headers.Add("username", username);
        if (token != null) request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        return await Http.SendAsync(request);
    }

    /// <summary>
    /// Negotiation can only be skipped over WebSockets, so the transport is fixed to it; the token
    /// travels in the query string as access_token.
    /// </summary>
    public static async Task<HubConnection> Hub(string url, string token = null)
    {
        var connection = new HubConnectionBuilder()
            .WithUrl(url + (token == null ? "" : "?access_token=" + token), o =>
            {
                o.SkipNegotiation = true;
                o.Transports = Microsoft.AspNetCore.Http.Connections.HttpTransportType.WebSockets;
                if (token != null) o.Headers["User-Agent"] = "Mozilla/5.0 (personal dashboard)"; // as the dashboard's browser
            })
            .AddNewtonsoftJsonProtocol().Build();
        await connection.StartAsync();
        return connection;
    }

    /// <summary>
    /// The watch loop is stopped and awaited before settings.json is restored, then every started
    /// process and its children are killed.
    /// </summary>
    public async Task DisposeAsync()
    {
        _stop.Cancel();
        await _watch;
        File.WriteAllText(Path.Combine(Bin, "settings.json"), _settings);
        lock (_processes)
            foreach (var p in _processes)
                if (!p.HasExited) p.Kill(true);
    }
}
